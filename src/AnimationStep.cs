/*
 * Serializable description of one scripted boat-animation action, with the gate, target and delay
 * it uses.
 */
using UnityEngine;
using System;

[Serializable]
public class AnimationStep
{
    public enum ActionType { OpenGate, OpenValve, CloseGateAndValve, Wait, AdvanceBoat, TeleportBoat, SetInactive }

    public ActionType type;
    public Transform associatedTarget;
    public DoorAnimator associatedGate;
    public float waitTime;
}
