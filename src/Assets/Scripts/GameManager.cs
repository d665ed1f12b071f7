/*
 * Runs a ball-tracking game: balls bounce on a canvas, a few "track" balls start with a distinct
 * sprite that later turns plain, and once a countdown ends every ball stops and the player must
 * click each track ball. Button handlers and Update move gamePhase between menus and play, while
 * coroutines prepare levels, animate score popups and query or post to a web highscore service.
 * sequence (level index) and emh (difficulty 0–2) together set ball speed, track-ball count,
 * background and highlight time. ballSpeed is imposed on every ball each physics step, and score
 * is kept as realScore, goalScore and a displayed score that counts up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography;
using System.Text;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Awake sets this to the first GameManager and destroys the GameObjects of any later ones.
    /// </summary>
    public static GameManager instance = null;
    /// <summary>
    /// Filled in init from this GameObject's AudioSources: index 0 is music, faded by turnOffMusic
    /// and turnOnMusic, and index 1 plays one-shot effects.
    /// </summary>
    private AudioSource[] audioSources;
    
    /// <summary>
    /// Indexed by CanvasID values cast to int, so the inspector order of this array must match that
    /// enum.
    /// </summary>
    public Canvas[] canvases;

    public GameObject ratePopup;

    /// <summary>
    /// Indexed by emh (0, 1, 2), and enableEMHButton uses the same index into emhOnSprites and
    /// emhOffSprites, so all three arrays need matching lengths.
    /// </summary>
    public GameObject[] emhButtons;
    /// <summary>
    /// Difficulty saved under the "emh" key; spawnNewLevel spawns emh + 1 track balls, and the
    /// value is sent as "diff" in every web request.
    /// </summary>
    private int emh;
    public Sprite[] emhOnSprites;
    public Sprite[] emhOffSprites;

    public Text timeText;
    public Text scoreText;
    public Image background;

    public Text wonPointsText;
    public Text wonGameModeText;

    public Text lostPointsText;
    public Text lostGameModeText;

    public GameObject levelPopup;
    public Text levelNumber;
    public Text levelText;

    public Button submitXButton;

    public Button musicButton;
    public Sprite[] musicSprites;


    public AudioClip[] ballVsBallSounds;
    public AudioClip[] ballVsWallSounds;
    public AudioClip highScoreSound;
    public AudioClip lostSound;
    public AudioClip pointsSound;
    public AudioClip wonSound;
    
    /// <summary>
    /// Always 0 or 1; it is used directly as an audio volume and as the index into musicSprites.
    /// </summary>
    private int musicEnabled;

    [Space]
    public Sprite[] backgrounds;

    //gradual difficulty change
    private int sequence;

    /* 0: play 1: main 3: new high score 4: game over 5: quit window 6: submit score */
    private int gamePhase;

    public GameObject ballPrefab;
    /// <summary>
    /// Index 0 is the plain ball, 1 the track highlight at spawn, 2 a found or revealed track ball
    /// and 3 a wrongly clicked ball; spawnOneBall uses the ballID (0 or 1) as the index.
    /// </summary>
    public Sprite[] ballSprites;

    /// <summary>
    /// Balls spawned with ballID 0; trackBalls holds those with ballID 1. Both lists keep the
    /// spawned GameObjects until clearLevel or updateTrackBalls destroys them.
    /// </summary>
    private List<GameObject> normalBalls;
    private List<GameObject> trackBalls;

    [HideInInspector]
    public float ballSpeed;
    /// <summary>
    /// Screen height over 1440, so speed scales with resolution: on a 720-pixel-tall screen every
    /// ball speed is halved.
    /// </summary>
    private float ballSpeedResolutionCoef;


    //gameplay
    private float time;
    private int score; //interpolated visual score
    /// <summary>
    /// Raised by spawnScore only when a floating number has finished its flight, and Update steps
    /// score toward it.
    /// </summary>
    private int goalScore;
    /// <summary>
    /// Raised as soon as a track ball is clicked; gameOver compares it with the lowest listed
    /// score, and it is the value submitted.
    /// </summary>
    private int realScore;
    
    private float lastScoreAnimTime;
    /// <summary>
    /// Seconds that must pass between one-point steps of the displayed score, so a 10-point gain
    /// takes at least half a second to count up.
    /// </summary>
    private float minScoreAnimTime = 0.05f;
    /// <summary>
    /// Countdown length, in seconds, of the moving phase of every level.
    /// </summary>
    private const float initTime = 10f;
    /// <summary>
    /// Minimum anchored-position distance that getNewNicePos demands between a new ball and every
    /// existing one.
    /// </summary>
    private float spawnMinDistance = 100f;
    //first color prettification
    private float t1;

    /// <summary>
    /// prepareSequence sets this at the start of each level so that Update swaps the track-ball
    /// sprites only once.
    /// </summary>
    private bool changeSpritesFlag;

    //free score numbers on screen
    private int floatingScoreNumber;
    public GameObject scorePrefab;

    /// <summary>
    /// spawnScore's flight loop ends only once this curve evaluates to 1 or more, so the curve must
    /// reach 1.
    /// </summary>
    public AnimationCurve scoreAnimCurve;

    //WEBHIGH
    private bool submiting = false;

    /// <summary>
    /// Appended to the name and score before hashing in postScore, so the receiving side can
    /// recompute the same hash.
    /// </summary>
    private string secretKey = "YOUR_SECRET_KEY"; // Edit this value and make sure it's the same as the one stored on the server
    private string addScoreURL = "http://highscores.example/addscore.php?"; //be sure to add a ? to your url
    /// <summary>
    /// showHighScores reads this and weeklyURL; getLowestScore and showWeekly read weeklyURL. Each
    /// request appends "diff=" plus emh.
    /// </summary>
    private string highscoreURL = "http://highscores.example/display.php?";
    private string weeklyURL = "http://highscores.example/display_weekly.php?";

    /// <summary>
    /// Text inside an InputField: showSubmitWindow reaches the field through this object's parent,
    /// and its text is the submitted name.
    /// </summary>
    public Text userName;

    //SUBMIT
    public Text submitScoreText;
    public Text submitGameModeText;

    public Text highscoresModeText;

    /// <summary>
    /// Shown when postScore reports an error; errorPopup2 is shown when a highscore list fails to
    /// load.
    /// </summary>
    public GameObject errorPopup;

    /// <summary>
    /// Blocks a second showHighScores from starting while a request is still in flight.
    /// </summary>
    private bool showingScores = false;

    public GameObject errorPopup2;

    //SHOW SCORES
    public Text[] allTimeNames;
    /// <summary>
    /// showHighScores writes rows 0 to 7, so this array and the three other score arrays need at
    /// least eight entries.
    /// </summary>
    public Text[] allTimeScores;

    public Text[] weeklyNames;
    public Text[] weeklyScores;

    // Use this for initialization
    void Awake()
    { 
        if ( instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(gameObject);

        // init runs first because it creates the ball lists, reads the AudioSources and starts the
        // first spawn, all of which initMainMenu and its resetBalls work on.
        init();
        initMainMenu();
    }

    // Update is called once per frame
    void Update()
    {
        //quit from the main menu
        if (gamePhase == 1)
        {
            // In the main menu, Escape quits the app instead of opening the quit window.
            if (Input.GetKey(KeyCode.Escape))
            {
                Application.Quit();
            }
        }

        // Everything below runs only in play. Phase 2, set by gameOver while it waits for the
        // network, falls here too, which stops further clicks.
        if (gamePhase != 0)
        {
            return;
        }
        //android back button
        if (Input.GetKey(KeyCode.Escape))
        {
            // Opens the quit window; that sets phase 5 and timeScale 0, so this branch is not
            // reached again until play resumes.
            showAreYouSure();
        }

        if ( time > 0)
        {
            time -= Time.deltaTime;
        }
        else
        {
            // Clamped to exactly 0 because the branch below treats 0 as the end of the countdown.
            time = 0;
        }

        //color changing
        if (time > initTime - t1)
        {
            //skip if faded
        }
        else if(time > 0 )
        {
            // With initTime 10 and t1 4 on the first level, track balls keep their highlight from
            // 10 s down to 6 s; after that this branch puts sprite 0 on them once.
            if (changeSpritesFlag)
            {
                foreach (GameObject ball in trackBalls)
                {
                    ball.GetComponent<Image>().sprite = ballSprites[0];
                }
                changeSpritesFlag = false;
            }
        }
        else//time == 0, interactivity phase
        {
            // The first frame at zero still has ballSpeed above 0, so balls are remembered once;
            // setting ballSpeed to 0 then lets FixedUpdate stop every ball.
            if (ballSpeed > 0)
            {
                rememberAllBalls();
                ballSpeed = 0;
            }
            //ball touch detection
            
            //on mouse
            if (Input.GetMouseButtonDown(0))
            {
                RaycastHit2D hit;
                int mask = LayerMask.GetMask("Balls");

                // Input.mousePosition is in screen pixels and is passed straight in as a world
                // point with a zero direction, so this works as a point test against colliders on
                // the "Balls" layer.
                hit = Physics2D.Raycast(Input.mousePosition, Vector2.zero, 1f, mask);
                
                if (hit.collider != null)
                {
                    
                    ballClicked(hit.collider.gameObject);
                }
            }
        }
        
        //score value calculation
        if (score < goalScore && (Time.time > lastScoreAnimTime + minScoreAnimTime))
        {
            // Adds one point per step, throttled by minScoreAnimTime, until the displayed score
            // reaches goalScore.
            score++;
            lastScoreAnimTime = Time.time;
        }

        updateScoreAndTime();
    }

    private void FixedUpdate()
    {
        // Every physics step rescales each ball's velocity to ballSpeed, so collisions change only
        // direction. A velocity of zero stays zero, because normalizing a zero vector gives zero.
        foreach (GameObject ball in normalBalls)
        {
            Vector2 dir = ball.GetComponent<Rigidbody2D>().velocity.normalized;
            Vector2 newSpeed = dir * ballSpeed;
            ball.GetComponent<Rigidbody2D>().velocity = newSpeed;
            if (ballSpeed == 0)
            {
                // Rotation is frozen while the balls stand still, so they stay upright while the
                // player clicks.
                ball.GetComponent<Rigidbody2D>().freezeRotation = true;
            }
            else
            {
                ball.GetComponent<Rigidbody2D>().freezeRotation = false;
            }
        }

        foreach (GameObject ball in trackBalls)
        {
            Vector2 dir = ball.GetComponent<Rigidbody2D>().velocity.normalized;
            Vector2 newSpeed = dir * ballSpeed;
            ball.GetComponent<Rigidbody2D>().velocity = newSpeed;
            if (ballSpeed == 0)
            {
                ball.GetComponent<Rigidbody2D>().freezeRotation = true;
            }
            else
            {
                ball.GetComponent<Rigidbody2D>().freezeRotation = false;
            }
        }
    }

    //Initialization

    private void init()
    {
        // Caps the frame rate, which also sets how often Update animates the score and fades.
        Application.targetFrameRate = 60;
        normalBalls = new List<GameObject>();
        trackBalls = new List<GameObject>();

        // Every ball speed is later multiplied by this factor in newBallSpeed.
        ballSpeedResolutionCoef = (float)Screen.height / 1440;

        audioSources = GetComponents<AudioSource>();
        // Must run after audioSources is filled, because it sets the volume on both sources.
        updateMusic();

        //start review popup
        int startedn = PlayerPrefs.GetInt("StartedN", 0);
        // Counts app launches across sessions in PlayerPrefs.
        ++startedn;
        PlayerPrefs.SetInt("StartedN", startedn);
        int rateBtnClicked = PlayerPrefs.GetInt("RateBtnClicked", 0);

        // Shows the rate popup on the 10th, 20th, 30th and later tenth launches unless the rate
        // button was ever pressed.
        if (startedn % 10 == 0 && rateBtnClicked != 1)
        {
            ratePopup.SetActive(true);
        }
        else
        {
            ratePopup.SetActive(false);
        }
        /////// end
    
        sequence = 0;
        // Spawns the first balls at startup; sequence is 0, so showLevelPopup shows nothing.
        StartCoroutine(spawnNewLevel());
    }

    public void ballVsBallHit()
    {
        // Plays a random clip on the effects source. An empty clip array would make the index out
        // of range.
        audioSources[1].PlayOneShot(ballVsBallSounds[Random.Range(0, ballVsBallSounds.Length)]);
    }

    public void ballVsWallHit()
    {
        audioSources[1].PlayOneShot(ballVsWallSounds[Random.Range(0, ballVsWallSounds.Length)]);
    }

    private void updateMusic()
    {
        // Defaults to 1 (on) when nothing is stored yet.
        musicEnabled = PlayerPrefs.GetInt("music", 1);
        musicButton.GetComponent<Image>().sprite = musicSprites[musicEnabled];
        // The stored 0 or 1 is used directly as volume, so both sources are either muted or at
        // full volume.
        audioSources[0].volume = musicEnabled;
        audioSources[1].volume = musicEnabled;
    }

    public void musicButtonClicked()
    {
        // Flips between 0 and 1 before saving and applying the value.
        musicEnabled = 1 - musicEnabled;
        PlayerPrefs.SetInt("music", musicEnabled);
        updateMusic();
    }

    private void rememberAllBalls()
    {
        foreach (GameObject ball in normalBalls)
        {
            // Tells each BallScript which group it belongs to: 0 for normal balls, 1 for track
            // balls.
            ball.GetComponent<BallScript>().remember(0);
        }

        foreach (GameObject ball in trackBalls)
        {
            ball.GetComponent<BallScript>().remember(1);
        }
    }

    public void closeHighScoreWindow()
    {
        //if you leave between game, your next track is remembered
        rememberAllBalls();

        initMainMenu();
    }

    /**************** Phases managing ***********/

    //main menu

    public void initMainMenu()
    {
        // Keeps the Game canvas active so the balls still move behind the main menu.
        gamePhase = 1;

        //reactivate main menu
        canvases[(int)CanvasID.Game].gameObject.SetActive(true);
        canvases[(int)CanvasID.MainMenu].gameObject.SetActive(true);

        //deactivate others
        canvases[(int)CanvasID.GameUI].gameObject.SetActive(false);
        canvases[(int)CanvasID.GameOverWon].gameObject.SetActive(false);
        canvases[(int)CanvasID.GameOverLost].gameObject.SetActive(false);
        canvases[(int)CanvasID.QuitingGame].gameObject.SetActive(false);
        canvases[(int)CanvasID.SubmitScore].gameObject.SetActive(false);
        canvases[(int)CanvasID.HighscoreList].gameObject.SetActive(false);
		canvases[(int)CanvasID.Tutorial].gameObject.SetActive(false);


        // Starts over from level 0 so that newBallSpeed, called through resetBalls below, uses the
        // base speed.
        sequence = 0;

        // Undoes the pause that showAreYouSure applies.
        Time.timeScale = 1;
        // Picks from index 1 upward; index 0 is used by the first levels through prepareSequence.
        background.sprite = backgrounds[ Random.Range(1, backgrounds.Length)];

        initEMHButtons();

        resetBalls();
    }

    //apply quit window

    private void showAreYouSure()
    {
        // Phase 5 stops Update from running the game or reading clicks.
        gamePhase = 5;

        canvases[(int)CanvasID.QuitingGame].gameObject.SetActive(true);
        canvases[(int)CanvasID.GameUI].gameObject.SetActive(false);

        // timeScale 0 freezes the countdown (Time.deltaTime becomes 0), physics and the
        // WaitForSeconds-based level popup.
        Time.timeScale = 0;
    }

    public void continueAfterQuitWindow()
    {
        gamePhase = 0;

        canvases[(int)CanvasID.QuitingGame].gameObject.SetActive(false);
        canvases[(int)CanvasID.GameUI].gameObject.SetActive(true);

        Time.timeScale = 1;
    }

    

    private void initEMHButtons()
    {
        emh = PlayerPrefs.GetInt("emh", 0);
        enableEMHButton();
    }

    private void enableEMHButton()
    {
        // Turns every button off first, then lights only the selected one.
        for (int i = 0; i < emhButtons.Length; ++i)
        {
            emhButtons[i].GetComponent<Image>().sprite = emhOffSprites[i];
        }

        emhButtons[emh].GetComponent<Image>().sprite = emhOnSprites[emh];
    }

    private void resetTime()
    {
        time = initTime;
        // Resetting this keeps the score count-up from stepping at once in the new level.
        lastScoreAnimTime = Time.time;
    }

    private void resetScore()
    {
        score = 0;
        goalScore = 0;
        realScore = 0;
    }

    private void updateScoreAndTime()
    {
        // Rounded up, so 9.2 seconds left shows 10 and 0 appears only once time is exactly zero.
        timeText.text = Mathf.Ceil(time).ToString();
        scoreText.text = score.ToString();
    }

    public void tutorialButtonClicked()
    {
        canvases[(int)CanvasID.MainMenu].gameObject.SetActive(false);
        canvases[(int)CanvasID.Tutorial].gameObject.SetActive(true);
    }

    public void playButtonClicked() /*actual level*/
    {
        sequence = 0;
        // prepareSequence starts while gamePhase is still 1 (it becomes 0 just below), so the
        // first level skips the level popup and resetBalls, and the balls already moving behind
        // the menu stay in place.
        StartCoroutine(prepareSequence());
        resetScore();

        gamePhase = 0;
        canvases[(int)CanvasID.MainMenu].gameObject.SetActive(false);
        canvases[(int)CanvasID.Game].gameObject.SetActive(true);
        canvases[(int)CanvasID.GameUI].gameObject.SetActive(true);

        canvases[(int)CanvasID.GameOverWon].gameObject.SetActive(false);
        canvases[(int)CanvasID.GameOverLost].gameObject.SetActive(false);
        levelPopup.SetActive(false);

        // Fades the music out over one second as play begins.
        StartCoroutine(turnOffMusic());
    }

    //calmly change music
    IEnumerator turnOffMusic()
    {
        // A one-second linear fade that uses scaled time, so it pauses while timeScale is 0.
        float timer = 1;
        while (timer > 0)
        {
            audioSources[0].volume = timer * musicEnabled;
            timer -= Time.deltaTime;
            yield return null;
        }
        audioSources[0].volume = 0;
    }

    IEnumerator turnOnMusic()
    {
        // Fades the music back in over one second, scaled by the current music setting.
        float timer = 0;
        while (timer < 1)
        {
            audioSources[0].volume = timer * musicEnabled;
            timer += Time.deltaTime;
            yield return null;
        }
        //from prefs to be sure it's right
        audioSources[0].volume = PlayerPrefs.GetInt("music", 1);
    }

    IEnumerator prepareSequence()
    {
        // For later levels (gamePhase 0), this waits for the level popup to finish before
        // restoring the balls.
        if (gamePhase != 1)
        {
            yield return StartCoroutine(showLevelPopup());
            resetBalls();
        }

        // Changes background every ten levels: sequence 0–8 gives 0, 9–18 gives 1 and 19 gives 2.
        // Past the last sprite, a random one from index 1 is chosen.
        int bgdID = (sequence + 1) / 10;

        if (bgdID > backgrounds.Length - 1)
        {
            bgdID = Random.Range(1, backgrounds.Length);
        }

        background.sprite = backgrounds[bgdID];

        // Lets Update swap the track balls back to the plain sprite once, for this level.
        changeSpritesFlag = true;

        floatingScoreNumber = 0;
        
        // Restarts the 10-second countdown, which is what puts Update back into the moving phase.
        resetTime();
        //changing balls visual
        t1 = 4.0f - sequence * 0.1f;
        t1 = Mathf.Max(t1, 1);
    }

    private void resetBalls()
    {
        // The speed is computed before the balls are restored.
        newBallSpeed();
        foreach (GameObject ball in normalBalls)
        {
            ball.GetComponent<BallScript>().restore();
        }

        foreach (GameObject ball in trackBalls)
        {
            ball.GetComponent<BallScript>().restore();
        }
    }

    private void nextSequence()
    {
        ++sequence;
        // Called once every track ball is found; the level index rises first so the popup and
        // speed use the new value.
        StartCoroutine(prepareSequence());
    }

    public void easyButtonClicked()
    {
        // Called with the old emh before it is overwritten, so the difference sets how many track
        // balls are spawned or destroyed; new balls get the old speed until newBallSpeed runs.
        updateTrackBalls(0, emh);
        emh = 0;
        PlayerPrefs.SetInt("emh", emh);
        enableEMHButton();
        newBallSpeed();
    }

    public void mediumButtonClicked()
    {
        updateTrackBalls(1, emh);
        emh = 1;
        PlayerPrefs.SetInt("emh", emh);
        enableEMHButton();
        newBallSpeed();
    }

    public void hardButtonClicked()
    {
        updateTrackBalls(2, emh);
        emh = 2;
        PlayerPrefs.SetInt("emh", emh);
        enableEMHButton();
        newBallSpeed();
    }

    private void clearLevel()
    {
        foreach (GameObject ball in normalBalls)
        {
            // Destroy takes effect at the end of the frame, but the lists are cleared now so no
            // code touches those balls again.
            Destroy(ball);
        }
        normalBalls.Clear();

        foreach (GameObject ball in trackBalls)
        {
            Destroy(ball);
        }
        trackBalls.Clear();
    }

    IEnumerator showLevelPopup()
    {
        if (gamePhase != 1 && sequence > 0) //not show if main menu or first level
        {
            // Shows a one-based level: sequence 1 appears as "2".
            levelNumber.text = (sequence + 1).ToString();
            levelPopup.SetActive(true);
            float alpha = 0;
            // Alpha rises by 6 per second, so each fade lasts about 1/6 s around a 1.5-second
            // hold.
            float alphaSpeed = 6;
            while (alpha < 1)
            {
                Color col = new Color(1, 1, 1, alpha);
                levelPopup.GetComponent<Image>().color = col;
                levelText.color = col;
                levelNumber.color = col;
                alpha += Time.deltaTime * alphaSpeed;
                yield return null;
            }
            // Fixes alpha at exactly 1 so the fade-out starts from full opacity.
            alpha = 1;
            yield return new WaitForSeconds(1.5f);
            while (alpha > 0)
            {
                Color col = new Color(1, 1, 1, alpha);
                levelPopup.GetComponent<Image>().color = col;
                levelText.color = col;
                levelNumber.color = col;
                alpha -= Time.deltaTime * alphaSpeed;
                yield return null;
            }
            levelPopup.SetActive(false);
        }
    }

    IEnumerator spawnNewLevel()
    {
        yield return StartCoroutine(showLevelPopup());
        clearLevel();
        newBallSpeed();
        // Spawns four normal balls plus emh + 1 track balls, which gives 1, 2 or 3 track balls.
        spawnBalls(0, 4);
        spawnBalls(1, emh + 1);
    }

    private void newBallSpeed()
    {
        // For example, sequence 5 on medium gives 500 + 5 × 28 + 360 = 1000; on a 1080-pixel-tall
        // screen the factor 0.75 makes it 750. Easy adds the largest offset and gains the most per
        // level.
        ballSpeed = 500 + sequence * (30 - emh * 2);
        if (emh == 0) //easy
        {
            ballSpeed += 600;
        }
        else if (emh == 1)//medium
        {
            ballSpeed += 360;
        }
        else if (emh == 2)//hard
        {
            ballSpeed += 150;
        }
        ballSpeed *= ballSpeedResolutionCoef;
    }

    private void spawnBalls(int ballID, int n)
    {
        for (int  i = 0; i < n; i++)
        {
            spawnOneBall(ballID);
        }
    }

    private void spawnOneBall(int ballID)
    {
        Vector2 newPos = getNewNicePos();
        // The size scale uses a 1080-pixel reference height, while speed uses 1440.
        float scale = (float)Screen.height / 1080;

        GameObject newBall = Instantiate(ballPrefab) as GameObject;
        newBall.GetComponent<Image>().sprite = ballSprites[ballID];
        newBall.GetComponent<BallScript>().ballID = ballID;
        // Parenting to the Game canvas puts the ball in that canvas's coordinates for
        // anchoredPosition.
        newBall.transform.parent = canvases[(int)CanvasID.Game].transform;
        newBall.GetComponent<RectTransform>().anchoredPosition = newPos;
        newBall.GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, Random.Range(0, 360));
        newBall.GetComponent<RectTransform>().localScale = new Vector3(scale, scale, scale);

        // The starting velocity is the up vector turned by a random whole-degree angle, with
        // length ballSpeed.
        Vector2 newSpeed = Vector2.up.Rotate( Random.Range(0, 360)) * ballSpeed;
        newBall.GetComponent<Rigidbody2D>().velocity = (newSpeed) ;

        // Balls are listed by type; any other ballID would be spawned but never tracked.
        if (ballID == 0)
        {
            normalBalls.Add(newBall);
        }
        else if (ballID == 1)
        {
            trackBalls.Add(newBall);
        }
    }

    private void updateTrackBalls(int newDiff, int oldDiff)
    {
        // Going from hard (2) to easy (0) removes two track balls from the end of the list; going
        // from easy to medium spawns one.
        if (newDiff == oldDiff)
        {
            return;
        }
        if (newDiff < oldDiff)
        {
            //remove some
            for (int i = 0; i < oldDiff - newDiff; i++)
            {
                // The last ball is destroyed and then removed, so the list and the scene stay in
                // step.
                Destroy(trackBalls[trackBalls.Count - 1]); //destroy last one
                trackBalls.RemoveAt(trackBalls.Count - 1);//
            }
        }
        else
        {
            //add some
            for (int i = 0; i < (newDiff - oldDiff); i++)
            {
                spawnOneBall(1);
            }
        }
    }

    //return a position with no other balls around
    private Vector2 getNewNicePos()
    {
        Vector2 newPos = Vector2.zero;
        bool notOk = true;
        // Allows 99 candidate positions; after that the last candidate is returned even if it is
        // too close to another ball.
        int n = 100;
        while (notOk)
        {
            --n;
            if (n == 0)
            {
                break; // it may happen, that no position is available
            }
            notOk = false;
            float ballRadius = ballPrefab.GetComponent<RectTransform>().sizeDelta.y;
            // Keeps the centre within the screen minus 0.6 of the prefab height on each side: on a
            // 1920-pixel-wide screen with a 100-unit ball the range is ±900.
            float horSpan = Screen.width / 2f - ballRadius * 1.2f / 2;
            float verSpan = Screen.height / 2f - ballRadius * 1.2f / 2;

            float posX = Random.Range(-horSpan, horSpan);
            float posY = Random.Range(-verSpan, verSpan);
            
            newPos = new Vector2(posX, posY);

            foreach (GameObject ball in normalBalls)
            {
                // Rejects the candidate as soon as any normal ball is closer than
                // spawnMinDistance, then tries again.
                if (Vector2.Distance(ball.GetComponent<RectTransform>().anchoredPosition, newPos) < spawnMinDistance)
                {
                    notOk = true;
                    break;
                }
            }
            if (notOk)
            {
                continue;
            }
            foreach (GameObject ball in trackBalls)
            {
                if (Vector2.Distance(ball.GetComponent<RectTransform>().anchoredPosition, newPos) < spawnMinDistance)
                {
                    notOk = true;
                    break;
                }
            }
            

        }
        return newPos;
    }

    /******************* Game Logic *****************/

    public void ballClicked(GameObject thisBall)
    {
        // A click counts as a find only if the ball is in trackBalls; every other hit ball ends
        // the game.
        if (trackBalls.Contains(thisBall))
        {
            thisBall.GetComponent<Image>().sprite = ballSprites[2];
            thisBall.GetComponent<RectTransform>().rotation = Quaternion.identity;
            StartCoroutine(spawnScore(thisBall, 10));
            audioSources[1].PlayOneShot(pointsSound);

            // Disabling the collider marks the ball as found and removes it from the raycast, so
            // it cannot score twice.
            thisBall.GetComponent<CircleCollider2D>().enabled = false;

            // Counts track balls whose colliders are still enabled, which means they are not yet
            // found.
            int notFoundeds = 0;
            foreach (var tBall in trackBalls)
            {
                if (tBall.GetComponent<CircleCollider2D>().enabled)
                {
                    ++notFoundeds;
                }
            }
            
            if (notFoundeds == 0) //all tracks found
            {
                nextSequence();
            }
        }
        else //mistake clicked normal ball
        {
            // A wrong click marks that ball and shows every track ball before the game-over
            // coroutine starts.
            thisBall.GetComponent<Image>().sprite = ballSprites[3];
            thisBall.GetComponent<RectTransform>().rotation = Quaternion.identity;
            //all find express
            foreach (var item in trackBalls)
            {
                item.GetComponent<Image>().sprite = ballSprites[2];
                item.GetComponent<RectTransform>().rotation = Quaternion.identity;
            }
            StartCoroutine(gameOver());
        }
    }

    //+++score
    IEnumerator spawnScore(GameObject thisBall, int value)
    {
        // Raises realScore at once, while goalScore rises only after the flight ends.
        ++floatingScoreNumber;

        realScore += value;

        //points
        float scale = 1920f / Screen.width;
        Vector2 ballPos = thisBall.GetComponent<RectTransform>().anchoredPosition;
        ballPos *= scale;
        GameObject scoreGO = Instantiate(scorePrefab) as GameObject;
        scoreGO.transform.parent = canvases[(int)CanvasID.GameUI].transform;
        scoreGO.GetComponent<RectTransform>().anchoredPosition = ballPos;

        float maxScale = 2.5f;
        float currentScale = 0;
        float popupSpeed = 5;
        float timer = 0;
        bool animating = true;
        //phase 1
        Vector3 scorePos = scoreGO.GetComponent<RectTransform>().anchoredPosition;
        float sign = 1;
        // Numbers spawned high up (above y 240) move downward instead of upward.
        if (scorePos.y > 240)
        {
            sign = -1;
        }
        while (animating)
        {
            timer += Time.deltaTime * popupSpeed;
            // timer grows by 5 per second, so the scale peaks at 2.5 after about 0.31 s and the
            // loop stops once the scale is shrinking and at most 1, after about 0.55 s, having
            // risen about 137 units.
            float newScale = maxScale * Mathf.Sin(timer);

            if (newScale < currentScale && newScale <= 1.0f)
            {
                animating = false;
            }

            currentScale = newScale;

            scoreGO.GetComponent<RectTransform>().localScale =
                new Vector3(currentScale, currentScale, currentScale);

            //also rising
            scoreGO.GetComponent<RectTransform>().anchoredPosition = 
                new Vector2(scorePos.x, scorePos.y + sign * timer * 50);
            yield return null;
        }
        //end phase1

        //phase2
        scoreGO.GetComponent<RectTransform>().localScale = 
            new Vector3(1, 1, 1);
        Vector2 startPos = scoreGO.GetComponent<RectTransform>().anchoredPosition;

        // Half the screen height in the 1920-wide reference space: a 1920×1080 screen gives 540,
        // so the target y is 466.
        float newHeightHalf = (float)Screen.height / (float)Screen.width * 1920f / 2; //game coordinate
        float yPos = newHeightHalf - 74; //game coordinate

        Vector2 goalPos = new Vector2(837, yPos);

        float curveAmmount = 0;
        float curveTime = 0;
        while (curveAmmount < 1)
        {
            curveAmmount = scoreAnimCurve.Evaluate(curveTime);
            scoreGO.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(startPos, goalPos, curveAmmount);
            scoreGO.GetComponent<RectTransform>().localScale = Vector2.Lerp(Vector3.one, Vector3.one * 0.5f, curveAmmount);
            yield return null;
            curveTime += Time.deltaTime;
        }
        //phase 2

        Destroy(scoreGO);

        // Adding here, after the flight, makes the displayed score start counting when the number
        // arrives.
        goalScore += value;     
        --floatingScoreNumber;
    }

    IEnumerator gameOver()
    {
        gamePhase = 2; //no more clicks while waiting for the lowest score
        //WEBHIGH
        CoroutineWithData cd = new CoroutineWithData(this, getLowestScore());
        yield return cd.coroutine;

        // getLowestScore yields int.MaxValue on a network error or the parsed lowest score
        // otherwise, and that value is read back from cd.result.
        int lowestScore = (int)cd.result;

        // Only a strictly greater score wins, so a tie leads to the lost screen; after a network
        // error the limit is int.MaxValue and the lost screen always shows.
        if (realScore > lowestScore)
        {
            gamePhase = 3;
            canvases[(int)CanvasID.GameUI].gameObject.SetActive(false);
            canvases[(int)CanvasID.GameOverWon].gameObject.SetActive(true);

            wonPointsText.text = realScore.ToString();
            wonGameModeText.text = gameModeText();
            audioSources[1].PlayOneShot(wonSound);
        }
        else
        {
            gamePhase = 4;
            canvases[(int)CanvasID.GameUI].gameObject.SetActive(false);
            canvases[(int)CanvasID.GameOverLost].gameObject.SetActive(true);

            lostPointsText.text = realScore.ToString();
            lostGameModeText.text = gameModeText();
            audioSources[1].PlayOneShot(lostSound);
        }

        // Brings the music back after the turnOffMusic fade that ran during play.
        StartCoroutine(turnOnMusic());
    }

    private string gameModeText()
    {
        // Any emh other than 0 or 1 is shown as hard.
        if (emh == 0)
        {
            return "| easy mode";
        }
        else if (emh == 1)
        {
            return "| medium mode";
        }
        else
        {
            return "| hard mode";
        }
    }

    public void showSubmitWindow()
    {
        gamePhase = 6;
        canvases[(int)CanvasID.GameOverLost].gameObject.SetActive(false); //you won't win this time 
        canvases[(int)CanvasID.GameOverWon].gameObject.SetActive(false); //new highscore
        canvases[(int)CanvasID.SubmitScore].gameObject.SetActive(true); // submit

        //WEBHIGH
        submitScoreText.text = realScore.ToString();
        submitGameModeText.text = gameModeText();

        //automatically activates the InputField
        InputField thisInputField = userName.transform.parent.gameObject.GetComponent<InputField>();

        // Focuses the name field so the player can type straight away.
        thisInputField.Select();
        thisInputField.ActivateInputField();
    }

    //webhigh

    public void submitScore()
    {
        StartCoroutine(submitingScore());
    }
    
    private IEnumerator submitingScore()
    {
        // Ignores the request while a submit is still running or when the name is empty.
        if (submiting == true || userName.text.Length == 0)
        {
            yield break;
        }
        submiting = true;

        // The button is disabled while the request runs and enabled again whatever the result.
        submitXButton.interactable = false;

        CoroutineWithData cd = new CoroutineWithData(this, postScore(userName.text, realScore));
        yield return cd.coroutine;

        // postScore yields the string "success" or "error", read back through cd.result.
        if (cd.result.ToString() == "success")
        {
            yield return StartCoroutine(showHighScores());
        }
        else
        {
            errorPopup.SetActive(true);
        }

        submitXButton.interactable = true;

        submiting = false;
    }

    public void showHighScoresButtonClicked()
    {
        StartCoroutine(showHighScores());
    }
    
    // remember to use StartCoroutine when calling this function!
    IEnumerator getLowestScore()
    {
        // Asks for the weekly list for the current difficulty and waits for the download.
        WWW hs_get = new WWW(weeklyURL + "diff=" + emh);

        yield return hs_get;

        if (hs_get.error != null) //some kind of error, so return int.MaxValue - else block below could crash on key not found
        {
            print(hs_get.error);
            yield return int.MaxValue;
        }
        else //no error
        {
            // get the list
            string[] splitString = hs_get.text.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.None);

            int lowestScore = 0;

            // A lowest score is read only when the split gives more than 8 pieces; for a shorter
            // list lowestScore stays 0, so any positive score counts as a win.
            if (hs_get.text.Length > 0 && splitString.Length > 8) //if the list is full we find the lowest
            {
                int id = Mathf.Min(splitString.Length - 2, 7); //the 8th record is the lowest shown
                id = Mathf.Max(id, 0); //if there are no records start at #1 as index 0
                string[] lastSplit = splitString[id].Split(new string[] { "\t" }, System.StringSplitOptions.None);
                lowestScore = System.Int32.Parse(lastSplit[1]);
            }
            yield return lowestScore;
        }
    }

    //show webhigh
    IEnumerator showHighScores()
    {
        // A second call returns at once while a request is in flight.
        if (showingScores)
        {
            yield break;
        }

        showingScores = true;

        WWW hs_get = new WWW(highscoreURL + "diff=" + emh);

        yield return hs_get;

        if (hs_get.error != null)
        {
            errorPopup2.SetActive(true);       
        }
        else
        {
            // get the list
            string[] splitString = hs_get.text.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.None);

            // The last split piece is dropped: "a\t5\nb\t3\n" splits into 3 pieces, so 2 rows are
            // filled and rows 2 to 7 get the placeholder.
            int scoresNumber = Mathf.Min(splitString.Length - 1, 8);

            for (int i = 0; i < 8; i++)
            {
                if (i < scoresNumber)
                {
                    // Each record is the name, a tab and the score; only the first two fields are
                    // used.
                    string[] lastSplit = splitString[i].Split(new string[] { "\t" }, System.StringSplitOptions.None);
                    allTimeNames[i].text = lastSplit[0];
                    allTimeScores[i].text = lastSplit[1];
                }
                else
                {
                    allTimeNames[i].text = "anonymous";
                    allTimeScores[i].text = "0";
                }
            }
            // The weekly list loads before the canvases switch, and the switch happens even if
            // that load fails.
            yield return StartCoroutine(showWeekly());

            canvases[(int)CanvasID.MainMenu].gameObject.SetActive(false);
            canvases[(int)CanvasID.SubmitScore].gameObject.SetActive(false);
            canvases[(int)CanvasID.HighscoreList].gameObject.SetActive(true);

            highscoresModeText.text = gameModeText();
        }

        showingScores = false;
    }

    IEnumerator showWeekly()
    {
        WWW hs_get = new WWW(weeklyURL + "diff=" + emh);

        yield return hs_get;

        if (hs_get.error != null)
        {
            errorPopup2.SetActive(true);
        }
        else
        {
            // get the list
            string[] splitString = hs_get.text.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.None);

            // Parses the same way as the all-time list and reports errors through the same
            // errorPopup2.
            int scoresNumber = Mathf.Min(splitString.Length - 1, 8);

            for (int i = 0; i < 8; i++)
            {
                if (i < scoresNumber)
                {
                    string[] lastSplit = splitString[i].Split(new string[] { "\t" }, System.StringSplitOptions.None);
                    weeklyNames[i].text = lastSplit[0];
                    weeklyScores[i].text = lastSplit[1];
                }
                else
                {
                    weeklyNames[i].text = "anonymous";
                    weeklyScores[i].text = "0";
                }
            }
        }
    }

    public void hideErrorPopup()
    {
        errorPopup.SetActive(false);
    }

    public void hideErrorPopup2()
    {
        errorPopup2.SetActive(false);
    }

    //WEBHIGH
    // remember to use StartCoroutine when calling this function!
    IEnumerator postScore(string name, int score)
    {
        //This connects to a server side php script that will add the name and score.
        // Supply it with a string representing the players name and the players score.
        string hash = Md5Sum(name + score + secretKey);

        // The hash covers the raw name, the score and secretKey, while the name in the query
        // string is URL-escaped.
        string post_url = addScoreURL + "name=" + WWW.EscapeURL(name) + "&score=" + score + "&diff=" + emh + "&hash=" + hash;

        // Post the URL to the site and create a download object to get the result.
        WWW hs_post = new WWW(post_url);
        yield return hs_post; // Wait until the download is done

        if (hs_post.error != null)
        {
            print(post_url);
            print("There was an error posting the high score: " + hs_post.error);
            // A string result is yielded so submitingScore can compare it with "success".
            yield return "error";
        }
        else
        {
            yield return "success";
        }
    }

    //WEBHIGH
    private string Md5Sum(string strToEncrypt)
    {
        // The string is hashed as UTF-8 bytes.
        System.Text.UTF8Encoding ue = new System.Text.UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        // hash bytes
        System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the hashed bytes to a string (base 16)
        string hashString = "";

        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Writes each byte as two lowercase hex digits; MD5 yields 16 bytes, so the result is
            // already 32 characters long.
            hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }

    public void rateButtonClicked()
    {
        // Saving this flag stops the popup on later tenth launches.
        PlayerPrefs.SetInt("RateBtnClicked", 1);
        Application.OpenURL("market://details?id=com.example.findball");
        ratePopup.SetActive(false);
    }

    public void dismissButtonClicked()
    {
        // Dismissing only hides the popup, so it comes back on the next tenth launch.
        ratePopup.SetActive(false);
    }
}
