/*
 * Publishes itself in the static action field and lets callers switch the TimerUpdate component on
 * or off through TimeTick.
 */
using UnityEngine;
using GameScene.Timer;
using GameScene.Manager;
namespace GameScene.Controller
{
	public class TimerController : CController {

		public static TimerController action;
		public TimerUpdate updatae;

		//厳密な時間計測用
		public void TimeTick( bool timeUpdate )
		{
			this.updatae.Enabled = timeUpdate;
		}
	
		void Awake()
		{
			TimerController.action = this;
		}

		//制限時間管理(中身無い)
		public void Tick()
		{
		}
		private float gameTime = 100;//ゲームの残り時間保存

	}

}
