using UnityEngine;

/// <summary>
/// Component attached to an empty gameObject.
/// </summary>
public class DotPageDisplayer : MonoBehaviour
{
    public ScreenScroll scroll;
    public GameObject dot;

    /// <summary>
    /// Spacing,
    /// </summary>
    public int spacing = 5;

    /// <summary>
    ///The initial position
    /// </summary>
    private Vector3 _initialPos;
    /// <summary>
    /// The pages
    /// </summary>
    private GameObject[] _pages;
    /// <summary>
    ///The current page
    /// </summary>
    private int _currentPage;
    /// <summary>
    /// Awake
    /// </summary> 
    private void Awake()
    {
        _initialPos = gameObject.transform.localPosition;

    }

    /// <summary>
    /// Updates the total pages.
    /// </summary>
    public void UpdateTotalPages()
    {
        // The template stays hidden; only its copies are the visible dots.
        dot.gameObject.SetActive(false);
        RemovesChild(gameObject);

        _pages = new GameObject[scroll.GetTotalPages()];

        Bounds dotBounds = ExtensionMethod.CalculateBounds(dot.gameObject);

        // A single page draws no dots and leaves the container where it was.
        if (_pages.Length == 1)
        {
            _pages = new GameObject[0];
            return;
        }
        for (int i = 0; i < _pages.Length; i++)
        {
            GameObject node = (GameObject)Instantiate(dot);
            node.gameObject.SetActive(true);
            node.gameObject.transform.parent = gameObject.transform;
            // Dots are laid left to right, one dot width plus spacing apart. Example: width 10 and
            // spacing 5 put three dots at x = 0, 15 and 30.
            node.gameObject.transform.localPosition = new Vector3((dotBounds.size.x + spacing) * i, 0, 0);

            _pages[i] = node.gameObject;
        }

        if (scroll.GetTotalPages() > 1)
        {
            // Shifts the row left by half its span so it is centred on the starting position.
            // Example: with dots at 0 and 30, the shift is -15.
            float distance = _pages[_pages.Length - 1].transform.localPosition.x - _pages[0].transform.localPosition.x;
            transform.localPosition = new Vector3(_initialPos.x - distance * 0.5f, _initialPos.y, _initialPos.z);
        }

        if (scroll.GetTotalPages() > 0)
        {
            UpdateDots(scroll.GetCurrentPage());
        }
    }
    /// <summary>
    /// Removes child
    /// </summary>
    /// <param name="ob"> Object parent</param>
    private void RemovesChild(GameObject ob)
    {
        for (int i = 0; i < ob.transform.childCount; i++)
        {
            GameObject childItem = ob.transform.GetChild(i).gameObject;
            // Unity's Destroy takes effect at the end of the frame, so the old dots are still
            // children until then.
            Destroy(childItem);
        }
    }

    /// <summary>
    /// Updates the dots, depending on the actual page
    /// </summary>
    /// <param name="page"></param>
    private void UpdateDots(int page)
    {
        _currentPage = page;
        for (int i = 0; i < _pages.Length; i++)
        {
            // Each dot copy must contain children named dotOff and dotOn. Off is always shown, and
            // on is shown only for the current page.
            GameObject dotOff = _pages[i].transform.FindChild("dotOff").gameObject;
            dotOff.SetActive(true);

            GameObject dotOn = _pages[i].transform.FindChild("dotOn").gameObject;
            dotOn.SetActive(i == _currentPage);
        }
    }


    /// <summary>
    /// Update.
    /// </summary>
    private void Update()
    {
        // Polls the scroll every frame and redraws only when the page has changed.
        if (_pages != null && scroll != null)
        {
            if (scroll.GetCurrentPage() != _currentPage)
            {
                UpdateDots(scroll.GetCurrentPage());
            }
        }
    }

}
