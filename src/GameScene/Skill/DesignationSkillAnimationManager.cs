/*
 * Shows the selection stage of a designation skill. choose and unchoose raise or lower a piece on
 * the screen mask and add or remove its back-light particle, and the withhit variants also handle
 * the hit particle. imageappear shows two images and starts the Update loop that pulses image1 and
 * spins image2; choosefinish sets the state to Skill, clears particles and hides both images.
 * Start must run first to fetch both managers from this GameObject.
 */
using UnityEngine;
using GameScene.Manager;

namespace GameScene.Skill
{
public class DesignationSkillAnimationManager : GameScene.Object.Grid
{
  private ScreenMaskManager Mask;
  private ParticleManager Particle;
  public GameObject image1;
  public GameObject image2;
	private Vector3 originalscale;
  private int count;
  // Use this for initialization
  void Start()
  {
    Mask=GetComponent<ScreenMaskManager>();
    Particle=GetComponent<ParticleManager>();
    this.originalscale=image1.transform.localScale;
    image2.transform.localEulerAngles=new Vector3(0.0f,0.0f,0.0f);
  }
  
  // Update is called once per frame
  void Update()
  {
    // count runs from 50 down to 1, then from -50 up to -1, and repeats. The scale factor goes
    // from 550/550 down to 501/550 and back, so image1 shrinks to about 91% and regrows over a
    // 100-frame cycle while image2 turns about one degree per frame.
    if(this.count>0)
    {
      Vector3 scale;
      scale.x=originalscale.x*(this.count+500)/550;
      scale.y=originalscale.y*(this.count+500)/550;
      scale.z=originalscale.z;
      this.image1.transform.localScale=scale;
      Vector3 angle;
      angle.x=image2.transform.localEulerAngles.x;
      angle.y=image2.transform.localEulerAngles.y;
      angle.z=image2.transform.localEulerAngles.z+1.0f;
      image2.transform.localEulerAngles=angle;
      --this.count;
      if(this.count==0)
      {
        this.count=-50;
      }
    }
    if(this.count<0)
    {
      Vector3 scale;
      scale.x=originalscale.x*(this.count+551)/550;
      scale.y=originalscale.y*(this.count+551)/550;
      scale.z=originalscale.z;
      this.image1.transform.localScale=scale;
      Vector3 angle;
      angle.x=image2.transform.localEulerAngles.x;
      angle.y=image2.transform.localEulerAngles.y;
      angle.z=image2.transform.localEulerAngles.z+1.0f;
      image2.transform.localEulerAngles=angle;
      ++this.count;
      if(this.count==0)
      {
        this.count=50;
      }
    }
  }

  public void choose(int piece)
  {
    Mask.PieceUp(piece);
    Particle.PlayBackLight(piece);
  }

  public void choosewithhit(int piece)
  {
    Particle.PlayHit(piece);
    Mask.PieceUp(piece);
    Particle.PlayBackLight(piece);
  }

  public void unchoose(int piece)
  {
    Particle.BackLightParticleDestroy(piece);
    Mask.PieceDown(piece);
  }

  public void unchoosewithhit(int piece)
  {
    Particle.HitParticleDestroy(piece);
    Particle.BackLightParticleDestroy(piece);
    Mask.PieceDown(piece);
  }

  public void choosefinish()
  {
    GameManager.curState = GameState.Skill;
    Particle.AllParticleDelete();
    this.image1.SetActive(false);
    this.image2.SetActive(false);
  }

  public void imageappear()
  {
    this.image1.SetActive(true);
    this.image2.SetActive(true);
    this.count=50;
  }
}
}
