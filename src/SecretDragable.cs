/*
 * A draggable UI word tile for the secret puzzle. Setting IsDraging to true makes it half
 * transparent and lifts it out of its parent. It stops blocking raycasts and reports itself to
 * SecretTextController as the dragged object. Update then moves it under the first touch. Setting
 * it to false restores opacity, raycasts and the original parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class SecretDragable : MonoBehaviour
{
    private SecretTextController controller;
    private Image myImage;
    private bool isDraging = false;
    private Touch Finger;
    Camera cam;

    RectTransform myRect;
    private bool validDrop = false;
    private Transform originalParent;
    private Canvas myCanvas;
    private CanvasScaler cs;

    public bool IsDraging
    {
        get
        {
            return isDraging;
        }

        set
        {
            isDraging = value;

            if (isDraging)
            {
                Color c = myImage.color;
                c.a = 0.5f;
                myImage.color = c;
                // sizeDelta is read before reparenting and re-anchoring and written back
                // afterwards, so the tile keeps the same sizeDelta under its new anchors.
                Vector2 originalSize = myRect.sizeDelta;

                if (originalParent == null)
                    originalParent = this.transform.parent;

                // The tile moves six levels above its original parent while dragged. The hierarchy
                // must be at least that deep, or a null parent is dereferenced here.
                transform.SetParent(originalParent.parent.parent.parent.parent.parent.parent);
                // With raycastTarget off, pointer events pass through the dragged tile to whatever
                // lies beneath it, such as a drop zone.
                myImage.raycastTarget = false;
                transform.localScale = Vector3.one;
                // The top-left anchor matches Update, which turns the touch position into an
                // offset from the canvas's top-left corner.
                myRect.anchorMin = new Vector2(0f, 1f);
                myRect.anchorMax = new Vector2(0f, 1f);
                myRect.sizeDelta = originalSize;
                Debug.Log("Sizebefore: " + originalSize.ToString());
                controller.SetCurrentlyDragging(this.gameObject);
            }
            else
            {
                Color c = myImage.color;
                c.a = 1f;
                myImage.color = c;
                myImage.raycastTarget = true;
                // On release the tile goes back under the parent recorded at Start or at the first
                // drag, at full scale.
                transform.SetParent(originalParent);
                transform.localScale = Vector3.one;
            }
        }
    }

    /// <summary>
    /// Index into the secret's word list, set by SecretTextController.spawnButtons for the word
    /// this tile carries.
    /// </summary>
    int myDropable;

    public int MyDropable
    {
        get
        {
            return myDropable;
        }
    }

    public void SetMyDropable(int i)
    {
        myDropable = i;
    }

    // Use this for initialization
    void Start()
    {
        myRect = GetComponent<RectTransform>();
        myCanvas = GetComponentInParent<Canvas>();
        cs = myCanvas.GetComponent<CanvasScaler>();
        cam = Camera.main;
        myImage = GetComponent<Image>();
        originalParent = this.transform.parent;
    }

    public void SetController(SecretTextController cont)
    {
        controller = cont;
    }

    // Update is called once per frame
    void Update()
    {
        // Input.GetTouch(0) needs at least one active touch while dragging. Touch positions start
        // at the bottom-left, so the position is divided by the canvas scale factor and shifted
        // down by the scaled screen height. With scale factor 2, screen height 1080 and a touch at
        // (400, 900), the anchored position is (200, 450 - 540) = (200, -90).
        if (IsDraging)
        {
            Vector2 pos = Vector3.zero;

            pos = Input.GetTouch(0).position;
            Vector2 correctedPos = pos / myCanvas.scaleFactor;
            correctedPos.y -= Screen.height / myCanvas.scaleFactor;
            myRect.anchoredPosition = correctedPos;
        }
    }
}
