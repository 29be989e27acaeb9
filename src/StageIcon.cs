/*
 * Icon for one level index. Clicking opens PanelStageSecond with that index unless the icon is
 * locked. Locking also shows the lock image and greys the icon through UIGray.
 */
using Game;
using Game.UI;
using UnityEngine;
using UnityEngine.UI;

public class StageIcon : MonoBehaviour 
{
    public Text levelText;
    public Image lockImage;
    public UIGray gray;
    private int index;
    public bool m_lock;

    public Image star1;
    public Image star2;
    public Image star3;

    public void OnClickStageIcon()
    {
        if (m_lock)
            return;
        // The index is boxed into the context data; PanelStageSecond unboxes it as an int.
        UIManager.Instance.ShowWindow<PanelStageSecond>(new UIWindowContextData() { data = index });
    }

    public void SetIndex(int _index)
    {
        index = _index;
    }

    public int GetIndex()
    { return index; }

    public void Lock(bool isLock)
    {
        m_lock = isLock;
        lockImage.gameObject.SetActive(isLock);
        gray.useGray = isLock;
    }

    public void SetLevelText(string text)
    {
        levelText.text = text;
    }

    /// <summary>
    ///   设置星星图片（顶层到底层）
    /// </summary>
    /// <param name="TotalStars"></param>
    public void SetStars(int TotalStars)
    {
        // Three images each fill a third per star. 5 stars gives star1 full, star2 2/3, then
        // returns, so star3 keeps whatever fill it had before.
        if (TotalStars <= 3)
        {
            star1.fillAmount = TotalStars / 3f;
        }
        else
        {
            star1.fillAmount = 1f;
        }
        TotalStars = TotalStars - 3;
        if (TotalStars < 0)
            return;
        if (TotalStars <= 3)
        {
            star2.fillAmount = TotalStars / 3f;
        }
        else
        {
            star2.fillAmount = 1f;
        }
        TotalStars = TotalStars - 3;
        if (TotalStars < 0)
            return;
        if (TotalStars <= 3)
        {
            star3.fillAmount = TotalStars / 3f;
        }
        else
        {
            star3.fillAmount = 1f;
        }
    }
}
