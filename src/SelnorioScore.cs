/*
 * Starts the Animator trigger "ScoreUp" when the object appears, then destroys the object 1.5
 * seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameScene.Manager;

public class SelnorioScore : MonoBehaviour
{
    Animator animator;

    // Start is called before the first frame update
    void Start()
    {
        // An Animator must be on the same GameObject, or the next line has nothing to trigger.
        animator = gameObject.GetComponent<Animator>();
        animator.SetTrigger("ScoreUp");
        StartCoroutine(Die());
    }

    IEnumerator Die(){
        yield return new WaitForSeconds(1.5f);
        Destroy(this.gameObject);
    }
}
