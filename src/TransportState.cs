/*
 * Switches a teleport marker between two looks: white, rotating ground with its particles
 * emitting, or gray, still ground with emission off.
 */
using UnityEngine;

public class TransportState : MonoBehaviour {
	public UITexture _ground;

	public TransportState() {
	
	}

	void Start() {
	
	}

	void Update() {
	
	}

	//是否可以传送；
	public void SetEffect(bool iseffect) {
		if(iseffect) {
			_ground.color = Color.white;
			_ground.GetComponent<AutoRotate>().enabled = true;
			// Particles are looked up on every call, so systems added later are included.
			ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
			foreach(ParticleSystem ps in particles) {
				ps.enableEmission = true;
			}
		}else {
			_ground.color = Color.gray;
			_ground.GetComponent<AutoRotate>().enabled = false;
			ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
			foreach(ParticleSystem p in particles) {
				p.enableEmission = false;
			}
		}
	}
}
