// A plain stand-in for Unity's UI, navigation and scene modules, not Unity: only what src/ uses.
using System;

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        public float minValue, maxValue = 1;
        float current;

        // Held between minValue and maxValue.
        public float value { get => current; set => current = Math.Clamp(value, minValue, maxValue); }
    }
}

namespace UnityEngine.AI
{
    // Walks straight toward its destination at its speed: there is no mesh.
    public class NavMeshAgent : Behaviour
    {
        public float speed, acceleration;
        public bool isStopped;
        Vector3? target;

        public bool isOnNavMesh => enabled;
        public Vector3 destination => target ?? transform.position;

        public bool SetDestination(Vector3 target) {
            this.target = target;
            return true;
        }

        internal void Walk(float seconds) {
            if (isStopped || target is not Vector3 goal) return;
            var way = goal - transform.position;
            transform.position = way.magnitude <= speed * seconds ? goal : transform.position + way.normalized * (speed * seconds);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // Only so that `using UnityEngine.SceneManagement;` compiles.
    public static class SceneManager { }
}
