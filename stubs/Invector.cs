// Stand-in for the Invector third-person character controller: only the health that GameManager
// reads and sets.
using UnityEngine;

namespace Invector.CharacterController
{
    public class vThirdPersonController : MonoBehaviour
    {
        public float maxHealth;
        public float currentHealth;
    }
}
