/*
 * Reloads the active scene by its build index when the Button on this object is clicked; the click
 * listener is added in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class ResetScene : MonoBehaviour
{
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(ClickResetBtn);
    }
    void ClickResetBtn()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
}
