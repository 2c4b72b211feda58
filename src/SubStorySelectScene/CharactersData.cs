/*
 * Component exposing a public list of CharacterData entries for the scene.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SubStorySelectScene {
public class CharactersData : MonoBehaviour
{
  public List<CharacterData> Characters;
}

}
