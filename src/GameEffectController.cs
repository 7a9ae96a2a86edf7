/*
 * Spawns particle prefabs for an effect at a world position and removes each copy once its
 * particle system has finished. Effects live in the inspector array `effects`; `PlayEffect` looks
 * one up by id and starts a coroutine that instantiates all of its prefabs and then polls them
 * every frame. `AllEffectsNull` ends that polling, and it also moves a live effect to the scene
 * root when its parent goes inactive, so the effect can still finish. `Update` plays the click
 * effect wherever the primary button or touch is released.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameEffectController : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so when several controllers exist the one that woke last is used.
    /// </summary>
    public static GameEffectController Instance;
    public Camera mainCamera;
    public SimpleEffect[] effects;
    private void Awake() {
        Instance = this;
    }
    /// <summary>
    /// Linear search that returns the first entry with a matching id, or null. A null result
    /// reaches PlayEffectProcedure, which then does nothing.
    /// </summary>
    private SimpleEffect GetEffect(EffectId id) {
        SimpleEffect effect = null;

        for (int i = 0; i < effects.Length; i++) {
            if (effects[i].id == id) {
                effect = effects[i];
                break;
            }
        }

        return effect;
    }

    /// <summary>
    /// The coroutine runs on this component, so Unity stops it if this object is disabled or
    /// destroyed.
    /// </summary>
    public void PlayEffect(Vector3 pos, EffectId id, Transform parent = null, bool flip = false, EffectTarget target = EffectTarget.None) {
        StartCoroutine(PlayEffectProcedure(pos, GetEffect(id), parent, flip, target));
    }
    private void Update() {
        if (Input.GetMouseButtonUp(0)) {
            var mousePos = Input.mousePosition;
            // Converting screen to viewport to world keeps the mouse z of 0, which gives a point
            // on the camera's plane. The next line moves that point 9 units toward negative world
            // z.
            var unitPosition = mainCamera.ViewportToWorldPoint(mainCamera.ScreenToViewportPoint(mousePos));
            unitPosition -= Vector3.forward * 9;
            PlayEffect(unitPosition, EffectId.PlayerMouseClick);
        }
    }

    IEnumerator PlayEffectProcedure(Vector3 pos, SimpleEffect effect, Transform parent = null, bool flip = false, EffectTarget target = EffectTarget.None) {
        if (effect != null) {

            // Nudges the spawn point per target: Magic moves up 0.15 units, Gems moves down 0.05
            // units, and all other targets stay where they are.
            if (target == EffectTarget.Magic) {
                pos += new Vector3(0, 0.15f, 0);
            }
            else if (target == EffectTarget.Gems) {
                pos += new Vector3(0, -0.05f, 0);
            }
            
            // Holds every spawned copy so the polling loop below can destroy each one on its own
            // schedule.
            GameObject[] effectObjs = new GameObject[effect.effectParticles.Length];
            for (int i = 0; i < effect.effectParticles.Length; i++) {
                GameObject effectObj = Instantiate(effect.effectParticles[i], pos, Quaternion.identity) as GameObject;
                // Assigning the parent after instantiation keeps the world position. A null parent
                // leaves the copy at the scene root.
                effectObj.transform.parent = parent;
                effectObjs[i] = effectObj;

                if (flip) {
                    // Mirrors the effect by turning it 180 degrees about its local y axis.
                    effectObj.transform.localRotation = Quaternion.Euler(0, 180, 0);
                }

                if (effectObj.GetComponent<ParticleVelocityStretch>() != null)
                    effectObj.GetComponent<ParticleVelocityStretch>().AdjustTarget(target);
                
            }
            // Runs once per frame until every slot is null. A copy is destroyed as soon as its
            // ParticleSystem is no longer alive or no longer playing. Each prefab root must carry
            // a ParticleSystem, because GetComponent would otherwise return null and the check
            // would throw. A copy destroyed elsewhere compares equal to null under Unity's == and
            // is skipped.
            while (!AllEffectsNull(effectObjs)) {
                for (int i = 0; i < effectObjs.Length; i++) {
                    if (effectObjs[i] == null)
                        continue;
                    else if (effectObjs[i].GetComponent<ParticleSystem>().IsAlive() && effectObjs[i].GetComponent<ParticleSystem>().isPlaying)
                        continue;
                    else {
                        Destroy(effectObjs[i]);
                        effectObjs[i] = null;
                    }
                }

                yield return null;
            }
        }
    }

    IEnumerator PlayObjectBasedEffect(Vector3 pos, SimpleEffect effect, Transform parent = null, bool flip = false) {
        Debug.Log("playing gem Attack");
        if (effect != null) {
            float tweenduration = 0.0f;

            GameObject[] effectObjs = new GameObject[effect.effectParticles.Length];
            for (int i = 0; i < effect.effectParticles.Length; i++) {
                GameObject effectObj = Instantiate(effect.effectParticles[i], pos, Quaternion.identity) as GameObject;
                TweenPosition tween = effectObj.GetComponent<TweenPosition>();
                effectObjs[i] = effectObj;
                tween.from = pos;
                tween.to = NewVisualsCoordinator.instance.RightPlayerMagicGemAnchor.position;
                if (flip) {
                    tween.to = NewVisualsCoordinator.instance.LeftPlayerMagicGemAnchor.position;
                    effectObj.transform.localRotation = Quaternion.Euler(0, 180, 0);
                }

                if (tween.duration > tweenduration) {
                    tweenduration = tween.duration;
                }
                tween.Play(true);
                Destroy(effectObj, tweenduration + 0.2f);

            }
            yield return new WaitForSeconds(tweenduration+0.2f);
            Debug.Log("DESTROY");
        }
    }

    /// <summary>
    /// Returns true only when every slot is null. It stops at the first live copy. If that copy's
    /// parent is inactive in the hierarchy, it pauses the copy, detaches it to the root and
    /// restarts it, so the effect plays out instead of being hidden. Only that first live copy is
    /// checked on each call.
    /// </summary>
    private bool AllEffectsNull(GameObject[] effects) {
        bool allNull = true;
        for (int i = 0; i < effects.Length; i++) {
            if (effects[i] != null) {

                if(effects[i].transform.parent != null && !effects[i].transform.parent.gameObject.activeInHierarchy)
                {
                    effects[i].GetComponent<ParticleSystem>().Pause(true);
                    effects[i].transform.parent = null;
                    effects[i].GetComponent<ParticleSystem>().Play(true);
                    
                }

                allNull = false;
                break;
            }
        }
        return allNull;

    }


    /// <summary>
    /// Returns 0 for an id with no configured effect, and otherwise the effect's configured
    /// EffectDuration.
    /// </summary>
    public float GetEffectDuration(EffectId id) {
        SimpleEffect effect = GetEffect(id);

        if (effect == null) {
            return 0;
        }

        return effect.EffectDuration;
    }

    public void RemoveAllEffects(){
        Debug.Log("REMOVE ALL EFFECTS CALLED --- NOT FILLED OUT YET");
    }
}
