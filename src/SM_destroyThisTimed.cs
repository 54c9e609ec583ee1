/*
 * Destroys its GameObject destroyTime seconds after Start, five seconds unless changed.
 */
#pragma warning disable 108
#pragma warning disable 114

using System;
using System.Runtime;
[Serializable]
public class SM_destroyThisTimed : UnityEngine.MonoBehaviour {
    public float destroyTime;
    public SM_destroyThisTimed() {
        destroyTime = 5;
    }
    public virtual void Start() {
        UnityEngine.Object.Destroy(gameObject, destroyTime);
    }
    public virtual void Update() {
    }
}
