/*
 * Drives a Unity Animation component for one character. setAnim restarts a clip, crossfades to it
 * with every other clip stopped, and by default drops any queued clips. queueAnim appends clips
 * that update plays in order as each current clip finishes. update relies on setAnim having set
 * currentAnim first, and advances the queue only when it is called. blendAnim layers a
 * partial-body clip over whatever is playing without changing currentAnim.
 */
using UnityEngine;
using System.Collections.Generic;

public class Animator {

  public AnimationState currentAnim;
  public Animation animation;
  private Character character;
  private List<QueuedAnim> queuedAnims = new List<QueuedAnim>();
  private List<string> animsToUseMotionTrail = new List<string>(new string[]{
      "attack_01",
      "attack_02",
      "attack_03",
      "jump_launch",
      "roll",
      "spin"
    }
  );
  
  public static string MAIN_ANIM = "mainAnim";

  public Animator( Animation animation, Character character )
  {
    this.animation = animation;
    this.character = character;
  }

  public void setAnim(string animName, float fadeTime = 0, bool doClearQueuedAnims = true)
  {
    // The indexer yields null for an unknown clip name, and AnimationState converts to false in
    // that case.
    if (!animation[animName])
    {
      Debug.LogError("Tried to play animation that doesn't exist: "+animName);
      return;
    }
    
	  // Rewinding first makes a clip that is already playing start over; CrossFade alone would
	  // carry on from its current time.
	  animation[animName].time = 0;
    currentAnim = animation[animName];
    animation.CrossFade(animName, fadeTime, PlayMode.StopAll);
    
    // get rid of any queued anims unless they've been specified to stay
    if (doClearQueuedAnims)
    {
      queuedAnims.RemoveRange(0, queuedAnims.Count);
    }
    
    foreach (MeleeWeaponTrail trail in character.meleeTrails)
    {
      // Trails emit only for the listed attack and move clips, unless the character forces them
      // on.
      trail.Emit = character.alwaysUseMotionTrail || animsToUseMotionTrail.Contains(animName);
    }
  }

  public void queueAnim( string animName, float fadeTime=0 )
  {
    queuedAnims.Add(new QueuedAnim(animName, fadeTime));
  }

  public void blendAnim( string animName, Transform fromNode )
  {
    // Clamp holds the last frame, and layer 10 sits above the default layer 0. The mixing
    // transform limits the clip to fromNode and its children. The plain CrossFade does not stop
    // the base-layer clips.
    animation[animName].wrapMode = WrapMode.Clamp;
    animation[animName].layer = 10;
    animation[animName].blendMode = AnimationBlendMode.Blend;
    animation[animName].AddMixingTransform(fromNode);
		animation[animName].time = 0;
    
    animation.CrossFade(animName, 0.1f);
  }

  public void update()
  {
    // animation queue
    if (queuedAnims.Count > 0 && currentAnim.normalizedTime >= 1)
    {
      // Passing false keeps the rest of the queue. For a queue of attack_02 then MAIN_ANIM,
      // attack_02 plays once the current clip reaches normalizedTime 1, then character.sm.mainAnim
      // plays after that.
      setAnim(queuedAnims[0].animName == MAIN_ANIM ? character.sm.mainAnim : queuedAnims[0].animName, queuedAnims[0].fadeTime, false);
      queuedAnims.RemoveAt(0);
    }
  }

  public void setAnimSpeed(string animName, float speed)
  {
    if (!animation[animName])
    {
      Debug.Log("tried to set speed of nonexistant anim: "+animName);
      return;
    }
    animation[animName].speed = speed;
  }
  
  private class QueuedAnim
  {
    public string animName;
    public float fadeTime;

    public QueuedAnim ( string animName, float fadeTime  )
    {
      this.animName = animName;
      this.fadeTime = fadeTime;
    }
  }
}
