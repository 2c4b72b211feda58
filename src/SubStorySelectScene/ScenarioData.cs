/*
 * Three public lists of ScenarioInfo, one each for main, bonds and event scenarios.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SubStorySelectScene {
    public class ScenarioData {
        public List<ScenarioInfo> MainScenarios_ = new List<ScenarioInfo>();
        public List<ScenarioInfo> BondsScenarios_ = new List<ScenarioInfo>();
        public List<ScenarioInfo> EventScenarios_ = new List<ScenarioInfo>();
    }

}
