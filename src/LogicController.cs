using UnityEngine;

public class LogicController : MonoBehaviour {

    // Метод включения - выключения звука
    public void SetSoundEnabled(bool enabled)
    {
        // Pauses all audio globally, so the setting holds across scene loads.
        AudioListener.pause = !enabled;
    }
}
