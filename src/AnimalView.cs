using UnityEngine;

// Вид животного на поле; первый дочерний объект префаба - рамка выделения
public class AnimalView : MonoBehaviour {

    public bool Selected
    {
        get { return transform.GetChild(0).gameObject.activeSelf; }
        set { transform.GetChild(0).gameObject.SetActive(value); }
    }
}
