/*
 * Each click on this object hides the current unit and shows the next one in the array, wrapping
 * around at the end.
 */
using ElneRo;
using UnityEngine;

public class ChangeUnit : MonoBehaviour {

    public GameObject[] units;
    private int unit_index = 0;

    // Use this for initialization
    void Start () {
        EventListener.Get(gameObject).onClick += Change_Unit;
    }

    private void Change_Unit (GameObject btn) {
        units[unit_index].SetActive(false);
        // With three units the index goes 1, 2, 0; the unit at the new index is then shown.
        unit_index = unit_index + 1 >= units.Length ? 0 : unit_index + 1;
        units[unit_index].SetActive(true);
    }
}
