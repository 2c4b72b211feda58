/*
 * Component holding ScenarioData entries keyed by integer in a public dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SubStorySelectScene
{
    public class ScenariosData : MonoBehaviour
    {
        public Dictionary<int, ScenarioData> Scenarios_ = new Dictionary<int, ScenarioData>();
    }
}
