using UnityEngine;

namespace JALNEDOR
{
    public class PurchaseJsonThread : MonoBehaviour
    {
    }
}
