// Stand-in for BONEWORKS' own types that draraTor uses, in the global namespace as in the game; not the game's code.
using System;
using System.Collections.Generic;
using UnityEngine;

public class RFX4_TransformMotion : MonoBehaviour
{
    public RFX4_TransformMotion(IntPtr intPtr) : base(intPtr) { }
    public List<GameObject> EffectsOnCollision = new();
}

public class Player_Health
{
    public static PlayerDeath OnPlayerDeath;

    public class PlayerDeath
    {
        readonly Action action;
        PlayerDeath(Action action) => this.action = action;
        public static explicit operator PlayerDeath(Action action) => new(action);
        public static PlayerDeath operator +(PlayerDeath a, PlayerDeath b) => new((Action)Delegate.Combine(a?.action, b?.action));
        public static PlayerDeath operator -(PlayerDeath a, PlayerDeath b) => new((Action)Delegate.Remove(a?.action, b?.action));
        public void Invoke() => action?.Invoke();
    }
}
