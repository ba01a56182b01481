/*
 * Drives a Spine skeleton. Start caches its animation state, the skeleton data's animation list
 * and the animation on track 0, and the two setters start a named animation on track 0 or on a
 * chosen track.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using Animation = Spine.Animation;
using AnimationState = Spine.AnimationState;

public class AnimsController : MonoBehaviour {
	public SkeletonAnimation skeletonAnimation;
	public Animation currentAnimation;
	public AnimationState animState;
	public ExposedList<Animation> animations;

	void Start () {
		animState = skeletonAnimation.AnimationState;
		animations = skeletonAnimation.skeleton.data.animations;
		// Track 0 must already hold an entry when Start runs, because the result of GetCurrent(0)
		// is used directly.
		currentAnimation = animState.GetCurrent(0).Animation;
	}

	public void SetAnimation ( string animationName, bool animLoop) {
		animState.SetAnimation (0, animationName, animLoop);
	}

	public void SetAnimAtTrack ( int track,string animationName, bool animLoop) {
		animState.SetAnimation (track, animationName, animLoop);
	}



}
