/*
 * Button click handlers that play the shared click sound when a SoundsManager exists, then fire an
 * Animator trigger on this GameObject's Animator component.
 */
using UnityEngine;
public class BTN_Animation : MonoBehaviour
{
    public void button_Click()
    {
        if(SoundsManager.Instance)
            SoundsManager.Instance.PlaySound(SoundsManager.AppSounds.ButtonClick);
        GetComponent<Animator>().SetTrigger("Click");

    }

    public void button_Click2()
    {
        if(SoundsManager.Instance)
            SoundsManager.Instance.PlaySound(SoundsManager.AppSounds.ButtonClick);
        GetComponent<Animator>().SetTrigger("Click_2");

    }


}
