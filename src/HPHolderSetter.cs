/*
 * On Awake, sets the sibling IHPHolder's maximum HP to startingValue with healMax true.
 */
using UnityEngine;

namespace Architecture
{
public class HPHolderSetter : MonoBehaviour
{
    [SerializeField] private int startingValue;

    void Awake()
    {
        GetComponent<IHPHolder>().SetMaxHpValue(startingValue,true);
    }
}
}
