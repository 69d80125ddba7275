// One cost entry in a list: the resource's icon and the amount.
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    public class UpgradeCostItem : MonoBehaviour
    {
        public Image resourceIcon;
        public Text resourceCostText;
    }
}
