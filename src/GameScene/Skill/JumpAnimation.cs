/*
 * Makes one piece jump and land, then removes itself: Jump records the start position and arms
 * count, and Update moves the piece each frame. On landing it calls the skill's AfterEachAnimation
 * or raises the piece on MaskManager, and the last piece also ends the sequence via AfterAnimation
 * or AnimationAfter.
 */
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Skill
{
public class JumpAnimation : GameScene.Object.Grid
{
  private int piecenumber;
  private bool last;
  private const int top = 9;
  private int count;
  private const float speed = 4.5f;
  private const float accel = 0.5f;
  private float contemporaryspeed;
	private SubSkill skill;
  private Vector3 originalposition;
  [HideInInspector]
  public ScreenMaskManager MaskManager;
  [HideInInspector]
  public PieceAnimationPostProcessing AnimationAfter;


  /// <summary>
  /// With speed 4.5 and accel 0.5, the rise moves 4.5, 4.0 ... 0.5 over 9 frames (22.5 up). When
  /// count hits 0 it is moved to -1, and the fall moves -0.5 ... -4.5 over 9 frames until count
  /// reaches -10.
  /// </summary>
  void Update()
  {
    if(count < 0)
    {
      base.gameObject.transform.Translate(new Vector3(0,contemporaryspeed));
      contemporaryspeed -= accel;
      --count;
      if(count == -top - 1)
      {
        count = 0;
        if(skill != null)
        {
          skill.AfterEachAnimation(piecenumber);
        }
        else
        {
					MaskManager.PieceUp(piecenumber);
        }
        if(last)
        {
          if(skill != null)
          {
            skill.AfterAnimation();
          }
          else
          {
            AnimationAfter.Invoke();
          }
        }
        // Restoring the saved position removes any drift before the component is destroyed.
        base.gameObject.transform.localPosition= originalposition;
        Destroy(this);
      }
    }
    else if (count > 0)
    {
      base.gameObject.transform.Translate(new Vector3(0,contemporaryspeed));
      contemporaryspeed -= accel;
      --count;
      if(count == 0)
      {
        --count;
        contemporaryspeed -= accel;
      }
			return;
		}
  }

  public void Jump(int i, bool b, SubSkill s)
  {
    originalposition= base.gameObject.transform.localPosition;
    contemporaryspeed= speed;
    piecenumber = i;
    this.count = top;
    last = b;
		this.skill = s;
    AudioManager.PlaySoundEffect(AudioManager.GameSe.jump,1f);
	}

  public void Jump(int i, bool b)
  {
    originalposition= base.gameObject.transform.localPosition;
    contemporaryspeed= speed;
    piecenumber = i;
    this.count = top;
    last = b;
    this.skill = null;
    AudioManager.PlaySoundEffect(AudioManager.GameSe.jump,1f);
  }
}
}
