/*
 * Fires the animator's isUp or isDown trigger to move the menu; the Animator is fetched in Start.
 */
using UnityEngine;

namespace SubStorySelectScene
{
public class MenuAnimation : MonoBehaviour
{
  private Animator mAnimator;

  // Use this for initialization
  void Start ()
  {
    mAnimator = GetComponent<Animator> ();
  }

  public void Up ()
  {
    mAnimator.SetTrigger ("isUp");
  }

  public void Down ()
  {
    mAnimator.SetTrigger ("isDown");
  }
}

}
