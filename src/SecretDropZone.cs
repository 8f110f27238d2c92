/*
 * One gap in the secret text that accepts one word. PointerOver highlights it only when the
 * controller holds a dragged tile, and PointerOut restores it. CheckDrop accepts the dragged tile
 * when its text equals this gap's word. It then reveals the word, hides the gap image, stops
 * listening, records the solved index for the current secret's level, destroys the tile and raises
 * OnSecretUpdate. Solve does the same reveal and record without the check or the event.
 */
using System;
using System.Linq;
using Evdarel;
using UnityEngine;
using UnityEngine.UI;

public class SecretDropZone : MonoBehaviour
{
    SecretTextController controller;
    Image myImage;
    Text myText;
    string myString;
    int myIndex;
    public int MyIndex
    {
        get
        {
            return this.myIndex;
        }
    }
    public Sprite DefaultSprite;
    public Sprite HoverSprite;

    /// <summary>
    /// Raised after a correct drop with the level whose secret word was solved;
    /// SecretTextController subscribes to update its empty-state text.
    /// </summary>
    public static Action<LevelModel> OnSecretUpdate;

    public void PointerOver()
    {
        // The highlight appears only when the controller has a dragged object; hovering with
        // nothing dragged changes nothing.
        if (controller.CurrentlyDragging != null)
        {
            myImage.sprite = HoverSprite;
            myImage.color = Color.cyan;
            transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
        }
    }

    public void PointerOut()
    {
        myImage.sprite = DefaultSprite;
        myImage.color = Color.white;
        transform.localScale = Vector3.one;
    }

    // Use this for initialization
    void Awake()
    {
        // The label Text must be the first child of this object.
        myImage = GetComponent<Image>();
        myText = transform.GetChild(0).gameObject.GetComponent<Text>();
    }

    public void SetMyController(SecretTextController cont)
    {
        controller = cont;
    }

    public void SetMyString(string word)
    {
        myString = word;
    }

    public void SetMyIndex(int indexWord)
    {
        myIndex = indexWord;
    }

    /// <summary>
    /// spawnDropZones calls this for word indices already recorded as solved, so it skips the text
    /// comparison and raises no OnSecretUpdate.
    /// </summary>
    public void Solve()
    {
        myText.text = myString;
        myText.gameObject.SetActive(true);
        myImage.enabled = false;
        listenForDrop = false;
        // The level is found as the one whose first secret is the controller's current secret
        // model.
        LevelModel lm = LevelManager.Instance.levels.Find(l => l.Secrets.FirstOrDefault() == controller.CurrentSTM);
        LevelStatisticsManager.Instance.AddSolvedSecret(myIndex, lm);
        Destroy(controller.CurrentlyDragging);
    }

    /// <summary>
    /// Goes false once the gap is solved, so later drops onto it are ignored.
    /// </summary>
    bool listenForDrop = true;

    public void CheckDrop()
    {
        if (!listenForDrop)
            return;

        // The match is an exact string comparison between the dragged tile's child Text and this
        // gap's localized word. A tile reading "Key" fits only a gap set with "Key".
        if (controller != null && controller.CurrentlyDragging != null && controller.CurrentlyDragging.GetComponentInChildren<Text>().text == myString)
        {
            myText.text = myString;
            myText.gameObject.SetActive(true);
            myImage.enabled = false;
            listenForDrop = false;
            LevelModel lm = LevelManager.Instance.levels.Find(l => l.Secrets.FirstOrDefault() == controller.CurrentSTM);
            LevelStatisticsManager.Instance.AddSolvedSecret(myIndex, lm);
            Destroy(controller.CurrentlyDragging);
            if (OnSecretUpdate != null)
            {
                OnSecretUpdate(lm);
            }
        }
        else
        {
            // On a wrong drop or no dragged tile, the gap is shown blank again with its image
            // visible.
            myText.text = string.Empty;
            myImage.enabled = true;
            myText.gameObject.SetActive(false);
        }
    }
}
