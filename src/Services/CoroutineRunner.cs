/*
 * Empty MonoBehaviour that adds nothing to what Unity's MonoBehaviour base provides.
 */
using UnityEngine;

namespace Game.Services
{
    public class CoroutineRunner : MonoBehaviour
    {
        public CoroutineRunner() {}
    }
}
