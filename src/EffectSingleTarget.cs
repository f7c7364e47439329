/*
 * Drives a one-shot battle effect. With _fly_or_static set it flies from its position to
 * _target_pos through iTween and finishes in OnMoveOver; otherwise it jumps to _target_pos and is
 * destroyed after _duration seconds. Its layer is set to BattleParticle at Start, as is that of
 * any end object it spawns.
 */
using UnityEngine;

public class EffectSingleTarget : MonoBehaviour
{
	public Vector3 _target_pos;

	public float _duration = 0.8f;

	public float _speed = 1.8f;

	public bool _fly_or_static;

	public bool _is_follow;

	public bool _reverse_fly;

	public GameObject _over_obj;

	// Use this for initialization
	void Start ()
	{
		Utils.Instance.SetLayerRecursive(gameObject, "BattleParticle");

		if(_fly_or_static)
		{
			if(_reverse_fly)
			{
				Vector3 temp = transform.position;
				transform.position = _target_pos;
				_target_pos = temp;
			}

			// iTween calls OnMoveOver by name when the move completes, so renaming that method
			// breaks the end sequence.
			iTween.MoveTo(gameObject, iTween.Hash("position", _target_pos, "speed", _speed, 
			                                      "oncomplete", "OnMoveOver", "easetype", iTween.EaseType.easeOutCirc)
			              );
			transform.LookAt(_target_pos);
		}
		else
		{
			transform.position = _target_pos;
			//destory.
			Destroy(gameObject, _duration);
		}
	}

	void OnMoveOver()
	{
		float duration = 0.6f;
		if(transform.FindChild("Draw") != null)
		{
			TweenColor tween_renderer = UITweener.Begin<TweenColor>(transform.FindChild("Draw").gameObject, 0.5f);
			tween_renderer.to = new Color(0, 0, 0, 0);
			tween_renderer.Play();
		}
		if(transform.FindChild("End") != null)
		{
			transform.FindChild("End").gameObject.SetActive(true);
		}

		Destroy(gameObject, duration);

		if(_over_obj != null)
		{
			GameObject end_over_obj = Utils.Instance.QuickInstantiate(_over_obj, transform);
			Utils.Instance.SetLayerRecursive(end_over_obj, "BattleParticle");
			// Moving the spawned object to this object's parent keeps it alive when this one is
			// destroyed; it removes itself after one second.
			end_over_obj.transform.parent = transform.parent;
			Destroy(end_over_obj, 1);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
