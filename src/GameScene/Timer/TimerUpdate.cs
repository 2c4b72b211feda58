/*
 * Holds an on/off flag; Update forwards one Tick to TimerController.action only while the flag is
 * set through the write-only Enabled property.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Controller;

namespace GameScene.Timer {
  [System.Serializable]
  public class TimerUpdate {

    bool enabled;

    public bool Enabled{
      set{
        this.enabled = value;
      }
    }

    void Update() {
      if (enabled) {
        TimerController.action.Tick();
      }
    } 

  }
}
