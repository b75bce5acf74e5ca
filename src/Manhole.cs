/*
 * A cover that stays pinned until a character touches it, then tumbles and falls, plays one clang
 * and is destroyed three seconds later. Awake freezes the body. OnCollisionEnter looks for a
 * Character on the touching object or its children and calls Fall. Fall unfreezes the body, spins
 * it and drives it downward. FixedUpdate keeps adding a small upward force every physics step.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Manhole : MonoBehaviour
{
    //_____________________________________________________________________________________________
    //
    #region PRIVATE MEMBERS
    //
    //_____________________________________________________________________________________________

    static private List<string> sounds = new List<string> { "metal_clang_01", "metal_clang_02", "metal_clang_03", "metal_clang_04", "metal_clang_05" }; 

    //_____________________________________________________________________________________________
    //
    #endregion
    #region MONO BEHAVIOUR METHODS
    //
    //_____________________________________________________________________________________________

    void Awake()
    {
        rigidbody.constraints = RigidbodyConstraints.FreezePosition | RigidbodyConstraints.FreezeRotation;
    }

    //_____________________________________________________________________________________________

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.GetComponentInChildren<Character>())
        {
            Fall(collision.gameObject.GetComponentInChildren<Character>());
        }
    }

    //_____________________________________________________________________________________________

    private void Fall(Character character)
    {
        gameObject.layer = LayerMask.NameToLayer("Manhole");
        transform.localScale *= 0.9f;
        // Unfreezing here is the only thing that lets physics move the cover.
        rigidbody.constraints = RigidbodyConstraints.None;

        float angle = UnityEngine.Random.value * 2 * Mathf.PI;
        // Spin is about a random horizontal axis, at 0 to 5 radians per second.
        rigidbody.angularVelocity = new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle)) * UnityEngine.Random.value * 5;
        // The cover was frozen, so its vertical velocity becomes the character's minus 5. A
        // character falling at -8 gives -13; one rising at 2 gives -3.
        rigidbody.AddForce(Vector3.up * (character.container.rigidbody.velocity.y - 5), ForceMode.VelocityChange);

        // The clang names live in one static list shared by all covers, and each fall removes the
        // name it picked. After five falls across all covers, no more clangs play, even if the
        // audio facade was absent for some of them.
        if (sounds.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, sounds.Count);

            if (Facades<AudioFacade>.Instance != null)
            {
                Facades<AudioFacade>.Instance.PlaySound(sounds[index], transform, false, 1, false);
            }
            sounds.RemoveAt(index);
        }

        Invoke("Remove", 3);
    }

    //_____________________________________________________________________________________________

    void FixedUpdate()
    {
        // This also runs while the body is frozen, where it has no effect.
        rigidbody.AddForce(Vector3.up * 10);
    }

    //_____________________________________________________________________________________________

    void Remove()
    {
        GameObject.Destroy(gameObject);
    }

    //_____________________________________________________________________________________________
    //
    #endregion
    #region END OF CLASS
    //
    //_____________________________________________________________________________________________
    #endregion

}
