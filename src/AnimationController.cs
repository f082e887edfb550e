/*
 * Steps through a queue of textures, one per repeat. RepeatQueuedStart advances the shared index,
 * swaps the target texture and shows the matching rank sprite. RepeatQueuedEnd then either replays
 * the repeatable animations or toggles the end-of-step objects. The index starts at -1, so the
 * first start shows texture 0.
 */
using UnityEngine;
using System.Collections;

public class AnimationController : MonoBehaviour {

	public MeshRenderer changeTarget;
	public Texture2D[] textures;
	public UISprite[] exclusiveSprites;
	public int[] spriteIndices;
	public GameObject[] enabledAtLast;
	public GameObject[] disableAtLast;
	public bool autoNext;
	public Animation[] repeatableAnimations;
	public AudioSource soundEffect;
	public float jumpTime;
	public int jumpNumber;
	public Animation[] jumppableAnimations;
		//한번 적용후, 순차적으로 진행.

	private int _currentRepeatIndex = -1;
	private Animation _animation;

	void Awake(){
		_animation = GetComponent<Animation>();
	}

	void OnEnable(){
		EnableObjects(false,enabledAtLast);
		if(!autoNext && textures.Length>1){
			EnableObjects(true,disableAtLast);
		}else{
			EnableObjects(false,disableAtLast);
		}
	}

	public void Play(string animation){
	Debug.Log(animation);
		_animation.Play(animation);
	}

	public void PlaySE(){
		if(soundEffect != null){
			soundEffect.Stop();
			soundEffect.Play();
		}
	}

	public void Rewind(string animation){
		_animation.Rewind(animation);
	}

	public void RewindPlayAll(){
		if(repeatableAnimations!=null){
			foreach(Animation anim in repeatableAnimations){
				anim.Rewind();
				anim.Play();
			}
		}
	}

	public void RewindMe(){
		_animation.Rewind();
	}

	public void Stop(){
		_animation.Stop();
	}

	public void ChangeTexture(int textureIndex=0){
		// Indices past the end or null slots leave the current texture in place.
		if(textureIndex<textures.Length && textures[textureIndex]!=null){
			changeTarget.material.mainTexture = textures[textureIndex];
		}
	}

	public void RepeatQueuedStart(){

		// Pre-increment advances one step per call; with three textures, successive calls show 0,
		// 1, 2.
		ChangeTexture(++_currentRepeatIndex);

		int index = 0;
		// Steps without a rank entry fall back to sprite 0.
		if(spriteIndices.Length > _currentRepeatIndex){
			index = spriteIndices[_currentRepeatIndex];
		}
		ShowSprite(index);

		EnableObjects(false,enabledAtLast);
		EnableObjects(false,disableAtLast);
	}

	public void RepeatQueuedEnd(){
		if(autoNext){
			DoRepeat();
		}else{
			// On the last texture, show the final objects; otherwise reveal the disableAtLast
			// objects while textures remain.
			if(IsRepeatEnd){
				EnableObjects(true,enabledAtLast);
				EnableObjects(false,disableAtLast);
			}else{
				EnableObjects(true,disableAtLast);
			}
		}
	}

	public void DebugLogTime(){
		Debug.Log(_animation["EvolutionCardMove"].time);
	}

	public void JumpFrame(int number){
		// Only a call whose number matches jumpNumber triggers the jump.
		if(number == jumpNumber){
			StartCoroutine(StartJumpFrame());
		}
	}

	private IEnumerator StartJumpFrame(){
		if(jumppableAnimations!=null){
			foreach(Animation ani in jumppableAnimations){
				string aniName = ani.clip.name;
				ani[aniName].time = jumpTime;
			// Seeks one animation per frame to jumpTime, using each animation's default clip name.
			yield return 0;
			}
		}

	}

	private void DoRepeat(){
		if(!IsRepeatEnd){
			RewindPlayAll();
		}else{
			EnableObjects(true,enabledAtLast);
		}
	}

	private void OnNext(){
		DoRepeat();
	}

	private bool IsRepeatEnd{
		// True once the index reaches the last texture; with an empty array, -1 >= -1 holds from
		// the start.
		get{return _currentRepeatIndex >= textures.Length-1;}
	}

	public void ShowSprite(int index){
		// Out-of-range indices change nothing; otherwise exactly one sprite stays active.
		if(index<exclusiveSprites.Length && index >= 0)
		{
			for(int i=0;i<exclusiveSprites.Length;i++){
				if(i==index)
					exclusiveSprites[i].gameObject.SetActive(true);
				else
					exclusiveSprites[i].gameObject.SetActive(false);
			}
		}
	}

	private void EnableObjects(bool enabled, GameObject[] objects){
		if(objects!=null){
			foreach (GameObject obj in objects){
				obj.SetActive(enabled);
			}
		}
	}
}
