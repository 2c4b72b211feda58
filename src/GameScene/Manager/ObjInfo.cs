/*
 * Groups a name, id, hp, type and list of path strings.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameScene.Manager
{
    public class ObjInfo
    {
        private string name;
        private int id;
        private int hp;
        private string type;
        /// <summary>
        /// Initialized to an empty list, not null.
        /// </summary>
        private List<string> path = new List<string>();
    }
}
