/*
 * Holds one character's id, system name and story status, each set once by the constructor.
 */
using multi;
using torretroLib;
using UnityEngine;

public class CharacterData
{
    public int Id_;
    public string SystemName_;
    public int StoryStatus_;


    public CharacterData(int id, string systemName, int storyStatus)
    {
        Id_ = id;
        SystemName_ = systemName;
        StoryStatus_ = storyStatus;
    }
}
