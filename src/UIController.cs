using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour {

    [SerializeField] private Toggle soundToggle;

    // Для корректной работы установим состояние звуковой переключалки при старте игры
    // в соответствии с true false полем, которое говорит реально ли звучит сейчас или нет
    private void Awake()
    {
        // Syncs the toggle to the global pause state so it is correct after a scene change.
        soundToggle.isOn = !AudioListener.pause;
    }
}
