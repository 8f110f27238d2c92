/*
 * Builds and runs the secret-word puzzle screen for a level's first secret. The localized text is
 * shown with each secret word replaced by dots. Draggable word buttons are spawned for words found
 * but not yet solved. A SecretDropZone is placed over each dotted gap using the text's generated
 * vertices. Building runs as a coroutine over several frames because vertex positions exist only
 * after the canvas lays out the new text. Game-state events trigger rebuilds. On return to the
 * game screen, a fully solved secret switches once to the all-secrets state.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;
using Evdarel;
using System.Linq;

public class SecretTextController : MonoListener
{
    Canvas myCanvas;
    [Header("Prefabs")]
    public GameObject WordPrefab;
    public GameObject DropZone;
    [Header("GUI References")]
    public Text SecretText;
    public Transform ButtonHolder;
    List<string> currentSecretStrings;
    List<Vector2> currentStringPositions;

    /// <summary>
    /// Set by SecretDragable when a drag starts; drop zones read it to highlight, compare the
    /// dropped word and destroy the tile.
    /// </summary>
    GameObject currentlyDragging;
    public GameObject CurrentlyDragging
    {
        get
        {
            return currentlyDragging;
        }
    }

    Transform firstPanel;
    /// <summary>
    /// The secret being shown; progress lookups find its level as the one whose first secret is
    /// this model.
    /// </summary>
    SecretTextModel currentSTM;
    public SecretTextModel CurrentSTM
    {
        get
        {
            return currentSTM;
        }
    }

    List<GameObject> dropZones;
    List<GameObject> wordButtons;
    string placeHolderString = "PlaceHolder";
    string tempPlaceHolderString = "            ";
    public GameObject EmptyTxt;

    /// <summary>
    /// True once the content is built for the current secret. Language changes, secret updates and
    /// GameStart clear it, so the next SECRET_SCREEN entry rebuilds.
    /// </summary>
    bool isPrepared = false;

    /// <summary>
    /// When set, a fully solved secret also loads build scene 10 additively before switching to the
    /// all-secrets state.
    /// </summary>
    public bool ShowFlashBack = false;

    int correctlyPlaced;

    public void SetCurrentlyDragging(GameObject go)
    {
        currentlyDragging = go;
    }

    /// <summary>
    /// Rebuilds for the first secret of the given level and always requests SECRET_SCREEN, because
    /// changeStateAnyway is passed as true.
    /// </summary>
    public void OnSecretUpdate(LevelModel lm)
    {
        isPrepared = false;
        this.currentSTM = lm.Secrets.First();
        Debug.Log("Current STM: " + this.currentSTM.SecretTitle + " Index: " + lm.UnityScene.BuildIndex);
        PrepareSecretText(currentSTM, true);
    }

    /// <summary>
    /// Subscribed to SecretDropZone.OnSecretUpdate; it shows EmptyTxt while the button holder has
    /// no children.
    /// </summary>
    void onSecretUpdate(LevelModel lm)
    {
        if (ButtonHolder.childCount < 1)
        {
            EmptyTxt.SetActive(true);
        }
        else
        {
            EmptyTxt.SetActive(false);
        }

        // Progress is stored by build index minus one, as in the other lookups.
        LevelStats ls = PlayerProgress.CurrentProgress.LevelInfo[lm.UnityScene.BuildIndex - 1];        
    }


    /// <summary>
    /// Start and end character positions of each secret word, filled by getSafeString and read by
    /// spawnDropZones.
    /// </summary>
    int[] wordPos;
    int[] wordPosEnd;

    // Use this for initialization
    public void Awake()
    {
        // Every subscription made below is removed in OnDestroy. The canvas's first child must be
        // the panel that parents the drop zones.
        myCanvas = GetComponent<Canvas>();
        firstPanel = myCanvas.transform.GetChild(0).transform;
        dropZones = new List<GameObject>();
        wordButtons = new List<GameObject>();

        PlayerView.OnSecretCollect += onSecretCollect;
        Lang.OnLanguageUpdate += onLangUpdate;
        GameController.OnBeforeGameStateChange += onBeforeGameStateChange;
        SecretDropZone.OnSecretUpdate += onSecretUpdate;
        GameController.OnGameStateChanged += onGameStateChanged;
	}    

    public override void ResetMe(bool hardReset = false)
    {
        base.ResetMe(hardReset);
    }

    /// <summary>
    /// Switches to the current level's first secret and sizes the position arrays. Clearing
    /// isPrepared makes the next SECRET_SCREEN entry rebuild the screen.
    /// </summary>
    public override void GameStart()
    {
        SecretTextModel stm = LevelManager.Instance.GetCurrentLevelModel().Secrets.First();
        currentSTM = stm;
        wordPos = new int[currentSTM.SecretWords.Length];
        wordPosEnd = new int[currentSTM.SecretWords.Length];
        isPrepared = false;

        base.GameStart();
    }

    private void OnDestroy()
    {
        PlayerView.OnSecretCollect -= onSecretCollect;
        Lang.OnLanguageUpdate -= onLangUpdate;
        GameController.OnBeforeGameStateChange -= onBeforeGameStateChange;
        SecretDropZone.OnSecretUpdate -= onSecretUpdate;
        GameController.OnGameStateChanged -= onGameStateChanged;
    }

    /// <summary>
    /// A secret counts as fully solved when its number of solved indices reaches its word count.
    /// The shown flag is saved before the state switch, so each secret triggers the all-secrets
    /// state only once.
    /// </summary>
    void onGameStateChanged(GameController.State e)
    {
        if (e == GameController.State.GAME_SCREEN && currentSTM != null)
        {
            int index = LevelManager.Instance.levels.Find(l => l.Secrets.FirstOrDefault() == currentSTM).UnityScene.BuildIndex;
            // If no level has currentSTM as its first secret, Find returns null and this line
            // throws.
            LevelStats ls = PlayerProgress.CurrentProgress.LevelInfo[index-1];

            if (!ls.SolvedSecretsShown && ls.SolvedSecretTexts.Count >= currentSTM.SecretWords.Length)
            {
                ls.SolvedSecretsShown = true;
                PlayerProgress.Save();
                if (ShowFlashBack)
                {
                    SceneManager.LoadScene(10, LoadSceneMode.Additive);
                }

                GameView.Instance.SetGameState(this.gameObject.name, GameController.State.ALLSECRETS, 1f);
            }
        }
    }

    /// <summary>
    /// Before the secret screen opens, the content is built once per preparation; FLASH_BACK and
    /// all other states need no work here.
    /// </summary>
    void onBeforeGameStateChange(GameController.State e)
    {
        switch (e)
        {
            case GameController.State.FLASH_BACK:                                     
                break;
            case GameController.State.SECRET_SCREEN:
                if (currentSTM != null)
                {
                    if (!isPrepared)
                    {
                        // isPrepared is set before the coroutine starts, so the coroutine's state
                        // check sees true and does not request SECRET_SCREEN again while this
                        // change is under way.
                        isPrepared = true;
                        int index = LevelManager.Instance.levels.Find(lm => lm.Secrets.FirstOrDefault() == currentSTM).UnityScene.BuildIndex;
                        PrepareSecretText(currentSTM);
                    }
                }
                break;
            default:
                break;
        }
    }

    void onLangUpdate()
    {
        isPrepared = false;
    }

    /// <summary>
    /// Collecting a secret rebuilds the screen for it and requests SECRET_SCREEN regardless of
    /// isPrepared.
    /// </summary>
    void onSecretCollect(SecretTextModel stm)
    {
        wordPos = new int[stm.SecretWords.Length];
        wordPosEnd = new int[stm.SecretWords.Length];
        int index = LevelManager.Instance.levels.Find(lm => lm.Secrets.FirstOrDefault() == currentSTM).UnityScene.BuildIndex;
        PrepareSecretText(stm, true);
    }

    /// <summary>
    /// Records stm as current and starts the build; the work finishes over the next few frames, not
    /// inside this call.
    /// </summary>
    public void PrepareSecretText(SecretTextModel stm, bool changeStateAnyway = false)
    {
        currentSTM = stm;
        StartCoroutine(prepareSecretTextRoutine(stm,changeStateAnyway));
    }

    IEnumerator prepareSecretTextRoutine(SecretTextModel stm, bool changeStateAnyway = false)
    {
        // getSafeString also fills wordPos and wordPosEnd, which spawnDropZones reads later in
        // this routine.
        string safe = getSafeString(stm);
        SecretText.text = safe;        

        // SecretText.cachedTextGenerator must hold vertices for the new text before the gaps are
        // measured. So a frame passes, ForceUpdateCanvases rebuilds the canvases, and another
        // frame passes before spawning.
        yield return new WaitForEndOfFrame();
        Canvas.ForceUpdateCanvases();

        yield return new WaitForEndOfFrame();

        spawnButtons(stm);

        // The state is requested when changeStateAnyway is set, or when nothing had marked this
        // secret as prepared beforehand.
        if (!isPrepared || changeStateAnyway)
        {
            GameView.Instance.SetGameState(this.gameObject.name, GameController.State.SECRET_SCREEN);
        }

        yield return new WaitForEndOfFrame();

        spawnDropZones(stm);

        isPrepared = true;
    }

    /// <summary>
    /// Destroys the previous zones, then creates one per secret word under the first panel. Each is
    /// placed over the word's dotted gap and given the word and its index. Indices already in
    /// SolvedSecretTexts are solved at once.
    /// </summary>
    void spawnDropZones(SecretTextModel stm)
    {
        for (int i = 0; i < dropZones.Count; i++)
        {
            Destroy(dropZones[i]);
        }
        int index = LevelManager.Instance.levels.Find(l => l.Secrets.FirstOrDefault() == stm).UnityScene.BuildIndex;
        LevelStats ls = PlayerProgress.CurrentProgress.LevelInfo[index-1];

        for (int i = 0; i < stm.SecretWords.Length; i++)
        {
            int l = wordPos[i];
            int lEnd = wordPosEnd[i];                        
            GameObject newDropZone = GameObject.Instantiate(DropZone,Vector3.zero,DropZone.transform.rotation);
            dropZones.Add(newDropZone);
            // The SecretDropZone component sits on the prefab's first child, not on its root.
            SecretDropZone sdz = newDropZone.transform.GetChild(0).gameObject.GetComponent<SecretDropZone>();
            sdz.SetMyController(this);
            sdz.SetMyString(Lang.Instance.GetText(stm.SecretWords[i]));
            sdz.SetMyIndex(i);

            newDropZone.transform.SetParent(firstPanel);
            newDropZone.transform.localScale = Vector3.one;
            Rect rect = GetScreenCoordinates(l, lEnd, SecretText, Lang.Instance.GetText(stm.SecretWords[i]));
            RectTransform rt = newDropZone.GetComponent<RectTransform>();
            // The rect centre and the secret's DisplayCorrectionOffset are both divided by the
            // scale factor, and the result moves down 135 units. A centre of (600, 300), offset
            // (20, 0) and scale 2 give (300 - 10, 150 - 135) = (290, 15).
            rt.anchoredPosition = rect.center / myCanvas.scaleFactor - stm.DisplayCorrectionOffset/myCanvas.scaleFactor - new Vector2(0, 135f);
            rt.sizeDelta = rect.size;
            if (ls.SolvedSecretTexts.Contains(i))
            {
                sdz.Solve();
            }
        } 
    }

    /// <summary>
    /// Replaces the word buttons with one per found but unsolved word index of this level. Each is
    /// labelled with the localized word and tagged with that index for dropping.
    /// </summary>
    void spawnButtons(SecretTextModel stm)
    {        
        for (int i = 0; i < wordButtons.Count; i++)
        {
            Destroy(wordButtons[i]);
        }
        int index = LevelManager.Instance.levels.Find(l => l.Secrets.FirstOrDefault() == stm).UnityScene.BuildIndex;
        LevelStats ls = PlayerProgress.CurrentProgress.LevelInfo[index-1];

        // Found indices are used directly into stm.SecretWords, so each must be below its length.
        foreach (var i in ls.FoundSecretTexts)
        {
            if (ls.SolvedSecretTexts.Contains(i))
                continue;

            GameObject newButton = GameObject.Instantiate(WordPrefab, Vector3.one, WordPrefab.transform.rotation);
            wordButtons.Add(newButton);
            newButton.transform.SetParent(ButtonHolder);
            newButton.transform.localScale = Vector3.one;

            // The screen may still be hidden here (a secret just collected), so inactive children count.
            Text t = newButton.GetComponentInChildren<Text>(true);
            t.text = Lang.Instance.GetText(stm.SecretWords[i]);

            SecretDragable sd = newButton.GetComponent<SecretDragable>();
            sd.SetController(this);
            sd.SetMyDropable(i);
        }
    }

    /// <summary>
    /// Localizes the secret text and replaces each secret word with as many dots as it has
    /// characters. wordPos comes from FindFirst, and wordPosEnd is that value plus the word length.
    /// If FindFirst gives 4 for "key", wordPosEnd is 7.
    /// </summary>
    string getSafeString(SecretTextModel stm)
    {
        // Regex.Unescape turns escape sequences written in the localized text, such as \n, into
        // real characters.
        string safe = Regex.Unescape(Lang.Instance.GetText(stm.SecretText));

        wordPos = new int[stm.SecretWords.Length];
        wordPosEnd = new int[stm.SecretWords.Length];
        for (int i = 0; i < stm.SecretWords.Length; i++)
        {
            wordPos[i] = safe.FindFirst(Lang.Instance.GetText(stm.SecretWords[i]));
            wordPosEnd[i] = wordPos[i] + Lang.Instance.GetText(stm.SecretWords[i]).Length;
            
            string placeHolderString = string.Empty;
            for (int j = 0; j < Lang.Instance.GetText(stm.SecretWords[i]).Length; j++)
            {
                placeHolderString += ".";
            }

            // Replace changes every occurrence of the word. Because the dots keep the text length,
            // positions found for later words still match the displayed text.
            safe = safe.Replace(Lang.Instance.GetText(stm.SecretWords[i]), placeHolderString);
        }

        return safe;
    }

    /// <summary>
    /// Yeah i know it's bad and oversized - but thats the most accurate i could get
    /// </summary>
    Rect GetScreenCoordinates(int charIndex, int charEndIndex, Text uiText, string word)
    {
        int vertexCountPerCharacter = 4; // Four vertices per each character.
                                         // The text string.
        var textInfo = uiText.text;
        if (charIndex >= textInfo.Length)
        {
            return new Rect(0, 0, 0, 0); // Return zero if the character index is invalid.
        }
        TextGenerator textGenerator = uiText.cachedTextGenerator; // The TextGenerator that created the vertices.
        int lineCount = textGenerator.lineCount;
        int indexOfTextQuad = (charIndex * vertexCountPerCharacter); // Get the index of the first vertex of this character.
        int indexOfTextQuadEnd = (charEndIndex * vertexCountPerCharacter); // Get the index of the cornor of this word.
        // The character width is the x distance between the first vertices of two neighbouring
        // quads chosen by lineCount. With lineCount 1 these are vertices 0 and 4, the first and
        // second characters.
        int indexOfLowerRightQuad = (lineCount * vertexCountPerCharacter) - vertexCountPerCharacter; // Get lower tight corner vertex x value
        int indexOfUpperLeftQuad = (vertexCountPerCharacter + (lineCount * vertexCountPerCharacter) - vertexCountPerCharacter); // Get upper left corner vertex x value
        float sizeOfChar = 0f;
        UIVertex lowerRight = textGenerator.verts[indexOfLowerRightQuad];
        UIVertex upperRight = textGenerator.verts[indexOfUpperLeftQuad];

        sizeOfChar = Mathf.Abs(lowerRight.position.x - upperRight.position.x);

        if (indexOfTextQuad > (textGenerator.verts.Count - 1))
        {
            indexOfTextQuad = (charIndex * vertexCountPerCharacter) + (lineCount - 1) * vertexCountPerCharacter - vertexCountPerCharacter;
        }

        // The gap starts at the first vertex of the word's start quad and is 60 high. Its width
        // allows sizeOfChar + 2 per character for the word length minus two, but at least 3. A
        // 7-letter word with sizeOfChar 20 gives 22 × 5 = 110.
        int wordLength = Mathf.Max(3, word.Length - 2);
        Rect cornerRect = new Rect(textGenerator.verts[indexOfTextQuad].position.x, textGenerator.verts[indexOfTextQuad].position.y, (sizeOfChar + 2) * wordLength, 60f);

        return cornerRect;
    }

    /// <summary>
    /// Returns the average of one character quad's four vertices, divided by the canvas scale
    /// factor. It returns zero when the index is past the text or the quad lies beyond the
    /// generated vertices.
    /// </summary>
    public Vector2 getScreenPos(int charIndex, Text uiText)
    {
        int vertexCountPerCharacter = 4; // Four vertices per each character.
        // The text string.
        var textInfo = uiText.text;
        if (charIndex >= textInfo.Length)
        {
            return Vector2.zero; // Return zero if the character index is invalid.
        }

        TextGenerator textGenerator = uiText.cachedTextGenerator; // The TextGenerator that created the vertices.
        // Split yields the newline count plus one, so the quad index becomes (charIndex +
        // newlines) × 4. Character 10 with one newline before it reads quad 11, starting at vertex
        // 44.
        int preceedingLineFeeds = textInfo.Substring(0, charIndex).Split(new char[] { '\n' }).Length;
        int indexOfTextQuad = (charIndex * vertexCountPerCharacter) + (preceedingLineFeeds * vertexCountPerCharacter) - vertexCountPerCharacter; // Get the index of the first vertex of this character.
        // Get the character's calculated average position.
        Vector3 averageOfQuad = Vector3.zero;
        // When the quad is out of range the average stays at zero, which the scale division leaves
        // at zero.
        if (indexOfTextQuad + vertexCountPerCharacter <= textGenerator.vertexCount)
        {
            for (int i = 0; i < vertexCountPerCharacter; i++)
            {
                averageOfQuad += textGenerator.verts[indexOfTextQuad + i].position;
            }
            averageOfQuad /= vertexCountPerCharacter; // Calculate the average position between the four vertices.
        }

        averageOfQuad.x = averageOfQuad.x / myCanvas.scaleFactor;
        averageOfQuad.y = averageOfQuad.y / myCanvas.scaleFactor;

        return averageOfQuad;
    }
}
