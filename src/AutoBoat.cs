/*
 * Plays a scripted sequence of steps on a boat inside a coroutine. The steps open or close gate
 * doors and valves, wait, glide or jump the boat to targets, and hide it. Steps run strictly in
 * list order, each finishing before the next starts, and a static event fires once the whole list
 * is done. The boat's offset from its mesh centre is captured once at the start, so glides place
 * the visible hull, not the pivot, on each target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AutoBoat : MonoBehaviour
{
    public bool autoLaunch;

    public List<AnimationStep> steps = new List<AnimationStep>();
    public float boatSize = 3;
    
    public delegate void BoatEvent();
    /// <summary>
    /// Static, so it is raised by whichever AutoBoat instance finishes, and listeners are not told
    /// which one.
    /// </summary>
    public static event BoatEvent OnAnimationFinished;

    public const float BOAT_SPEED = 2;
    public const float GATE_SPEED = 0.5f;
    /// <summary>
    /// SmoothDamp's running velocity, which is carried across frames and is never reset between
    /// AdvanceBoat steps.
    /// </summary>
    private Vector3 currentSpeed;

    void Awake()
    {
        if (autoLaunch)
        {
            LaunchAnimation();
        }
    }

    public void LaunchAnimation()
    {
        StartCoroutine(AnimRoutine());
    }
    
    public void SetAssociatedGate(int step, DoorAnimator target)
    {
        steps[step].associatedGate = target;
    }

    public Vector3 modelOffset
    {
        get
        {
            MeshRenderer mr = GetComponentInChildren<MeshRenderer>();
            return transform.position - mr.bounds.center;
        }
    }

    IEnumerator AnimRoutine()
    {
        Vector3 offset = modelOffset;
        foreach(AnimationStep step in steps)
        {
            switch (step.type)
            {
                case AnimationStep.ActionType.OpenGate:
                    step.associatedGate.isDoorOpen = true;
                    yield return new WaitForSeconds(step.waitTime);
                    break;
                case AnimationStep.ActionType.OpenValve:
                    step.associatedGate.isVanneOpen = true;
                    yield return new WaitForSeconds(step.waitTime);
                    break;
                // The door closes first and the valve waitTime later, so this step takes twice
                // waitTime.
                case AnimationStep.ActionType.CloseGateAndValve:
                    step.associatedGate.isDoorOpen = false;
                    yield return new WaitForSeconds(step.waitTime);
                    step.associatedGate.isVanneOpen = false;
                    yield return new WaitForSeconds(step.waitTime);
                    break;
                case AnimationStep.ActionType.Wait:
                    yield return new WaitForSeconds(step.waitTime);
                    break;
                case AnimationStep.ActionType.AdvanceBoat:
                    Vector3 desiredPosition = step.associatedTarget.position + offset;
                    // Only x is compared, so the loop ends once x is within 0.01 even if y or z
                    // still differ; the assignment after the loop then snaps all three
                    // coordinates.
                    while (Mathf.Abs(transform.position.x - desiredPosition.x) > 0.01f)
                    {
                        transform.position = Vector3.SmoothDamp(transform.position, desiredPosition, ref currentSpeed, 1f, BOAT_SPEED);
                        yield return new WaitForEndOfFrame();
                    }
                    transform.position = desiredPosition;
                    break;
                case AnimationStep.ActionType.TeleportBoat:
                    // A teleport uses the raw target position without the model offset, unlike
                    // AdvanceBoat.
                    transform.position = step.associatedTarget.position;
                    break;
                case AnimationStep.ActionType.SetInactive:
                    // Deactivating the object stops its coroutines in Unity, so any later steps
                    // and the finish event do not run after this step.
                    gameObject.SetActive(false);
                    break;
            }
        }

        if (OnAnimationFinished != null) OnAnimationFinished();
    }
}
