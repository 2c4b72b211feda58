/*
 * Collects a chain of pieces the player drags across. Operate arms it with a target count. Update
 * follows the held mouse and appends each newly touched piece that the skill accepts and that sits
 * orthogonally next to the previous pick. The chain goes to skill.AfterChoose when it reaches the
 * target, or when the button is released with at least one pick. Dragging back onto the
 * second-to-last pick undoes the last one.
 */
using UnityEngine;
using GameScene.Manager;
using GameScene.Object;

namespace GameScene.Skill
{
	public class DrawGetter: PieceGetterForSkill
	{
		private int[] Chosen;
		private int i;
		private int num;
		private bool running;
		private bool hit;
		private bool ishold;
		private GameObject pointer;

		public DrawGetter()
		{
		}

		void Start ()
		{
			Chosen = new int[Grid.width * Grid.height];
		}

		void Update ()
		{
			if(running){
				if(Input.GetMouseButtonDown(0)){
					ishold = true;
				}else if(Input.GetMouseButton(0) && ishold){
					pointer = GameObject.Find("Manager").GetComponent<PieceManager>().pieceTouchChecker(Input.mousePosition);
					if(pointer != null && !pointer.gameObject.name.Contains("Piece")){
						pointer = null;
					}
					if(pointer != null){
						Piece p = pointer.GetComponent<Piece>();
						int t, j;
						t = (int)(p.Position.x * Grid.width + p.Position.y);
						// check returns the position of t among the current picks, or -1 if t is
						// new.
						j = check(Chosen, t, i);
						if(j == -1){
							if(Choosable(t, i, Chosen)){
								anim.GetComponent<DesignationSkillAnimationManager>().choose(t);
								Chosen [i] = t;
								i++;
								if(i==num){
									running = false;
									ishold = false;
									pointer = null;
									anim.choosefinish();
									skill.AfterChoose(Chosen, num);
								}
							}
						}else if(j == i-2){
							anim.GetComponent<DesignationSkillAnimationManager>().unchoose(Chosen [i-1]);
							i--;
							// With a single pick left, the chain is cleared entirely and holding
							// stops, so a fresh press is needed to start again.
							if(i==1){
								ishold = false;
								i--;
								anim.GetComponent<DesignationSkillAnimationManager>().unchoose(Chosen [0]);
							}
						}
					}
				}else if(Input.GetMouseButtonUp(0)){
					ishold = false;
					pointer = null;
					// Releasing with no picks leaves running set, so the player can try again.
					if(i!=0){
						running = false;
						anim.choosefinish();
						skill.AfterChoose(Chosen, i);
					}
				}
			}
		}

		public override void Operate (int n, bool h)
		{
			this.hit = h;
			i = 0;
			this.num = n;
			this.running = true;
			anim.imageappear ();
			GameManager.curState = GameState.WaitingInputInSkill;
		}

		private int check(int[] array, int num, int i)
		{
			for(int j=0; j<i; j++){
				if(num == array[j]){
					return j;
				}
			}
			return -1;
		}

		private bool Choosable(int a, int b, int[] c)
		{
			// && binds tighter than ||, so each neighbour clause is checked as a pair. The row
			// checks stop a step of one from wrapping between columns; for example, with a height
			// of 9, 18 is not accepted after 17.
			return PieceManager.PieceMap [a] != null && skill.Chosen (a, b, c) && (b == 0 || a == c [b - 1] + 1 && a % Grid.height != 0 || a == c [b - 1] - 1 && a % Grid.height != Grid.height - 1 || a == c [b - 1] + Grid.height || a == c [b - 1] - Grid.height);
		}
	}

}
