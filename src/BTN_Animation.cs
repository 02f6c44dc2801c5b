using UnityEngine;
/// <summary>
/// Plays the click sound and animation trigger for a button; the Animator must have Click and
/// Click_2 triggers.
/// </summary>
public class BTN_Animation : MonoBehaviour
{
    public void button_Click()
    {
        // Guards against a missing SoundsManager; button_Click2 has no such guard.
        if(SoundsManager.Instance)
            SoundsManager.Instance.PlaySound(SoundsManager.AppSounds.ButtonClick);
        GetComponent<Animator>().SetTrigger("Click");

    }

    public void button_Click2()
    {
        SoundsManager.Instance.PlaySound(SoundsManager.AppSounds.ButtonClick);
        GetComponent<Animator>().SetTrigger("Click_2");

    }


}
