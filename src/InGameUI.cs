/*
 * Runs the in-game countdown, shield indicator and rolling score display, polling each frame the
 * PlayerMovement script on the object named "Player". The timer counts down only while the player
 * is alive and pauseTimer is false, and it calls PlayerDeath on reaching zero. A death followed by
 * revival resets the timer to timing. AddScore raises the target score and spawns a floating "+N"
 * text under "Canvas", and ScoreMedal then eases the shown score toward that target.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameUI : FunctionList
{
    [Header("MainComponent")]
    public float     timing;                //計時
    public GameObject scoreEffect;

    float     displayScore;         //畫面分數
    float     addingScores;         //新增分數
    float     currentScore;         //目前分數
    Transform canvas;               //主畫布

    [Header("UI Components")]
    public Text      tx_timer;

    public Text      tx_score;
    public Text      tx_scoreEffect;

    public Image     shiled_image;             //護盾圖示
    public Slider    shiled_slider;            //護盾滑桿

    public PlayerMovement playerScript;             //玩家腳本

    float timer;
    /// <summary>
    /// Latch set on death so the timer reset runs once, on the first frame the player is alive
    /// again.
    /// </summary>
    bool refreshTimer;           //重置計時器
    bool turnOnShieldBar;        //打開護盾顯示
    bool turnOffShieldBar;       //關閉護盾顯示

    [HideInInspector]
    public bool pauseTimer;      //暫停計時器

    private void Start()
    {
        timer = timing;
        //抓掛上Canvas物件的Transform
        canvas = GameObject.Find("Canvas").transform;
        //抓掛上Player物件的玩家腳本
        playerScript = GameObject.Find("Player").GetComponent<PlayerMovement>();
    }

    private void Update()
    {
        TimerRun();                                        //時間運行

        //護盾顯示
        ShieldBar();

        //分數大字
        ScoreMedal();
    }

    //計時器運行
    private void TimerRun()
    {
        //當玩家死亡
        if (playerScript.isDead && !refreshTimer)
        {
            // Death is noted here, and the reset below only fires once isDead turns false, so a
            // dead player keeps the frozen time.
            refreshTimer = true;                           //------------玩家死亡重置計時器等候
            turnOnShieldBar = true;                        //------------護盾顯示
        }
        //當玩家復活
        if (refreshTimer && !playerScript.isDead)
        {
            timer = timing;                              //------------計時器回復初始值
            refreshTimer = false;                          //------------關掉重置計時器
        }

        //如果計時器按時啟動
        if (!pauseTimer)
        {
            ////玩家腳本中如果玩家狀態為活著
            if (!playerScript.isDead)
            {
                timer -= Time.deltaTime;         //------------計時器開始計時

                //當計時器數到零時
                if (timer <= 0)
                {
                    // Clamping to zero stops negative time, and PlayerDeath is then called again
                    // each frame until isDead turns true.
                    timer = 0;                   //------------時間為0避免時間變成負數 
                    playerScript.PlayerDeath();  //------------呼叫玩家死亡函數
                }
            }

            // Text refreshes only while unpaused, with two decimals, so 12.345 shows as "12.35".
            tx_timer.text = timer.ToString("N2");          //------------刷新計時器文字
        }       
    }

    //護盾槽
    private void ShieldBar()
    {
        //當護盾顯示機制啟動且剛復活時
        if (turnOnShieldBar && !playerScript.isDead)
        {
            // Restores the icon at the first alive frame after a death and clears turnOffShieldBar
            // so it can hide again.
            shiled_image.rectTransform.localScale = new Vector3(1, 1, 1);
            turnOnShieldBar = false;
            turnOffShieldBar = false;
        }

        //當護盾值大於等於0時
        if (playerScript.shieldPower >= 0)
            shiled_slider.value = playerScript.shieldPower;

        //當護盾值到0時
        if (playerScript.shieldPower <= 0 && !turnOffShieldBar)
        {
            // Hides the icon by scaling it to zero, and the flag keeps this to once per life.
            turnOffShieldBar = true;
            shiled_image.rectTransform.localScale = new Vector3(0, 0, 0);
        }
    }

    //玩家得分
    public void AddScore(float addedScore)
    {
        currentScore += addedScore;
        // The step is a tenth of the gap, so from 0 with 50 added the shown score climbs 5, 10, …
        // 50 over ten frames, and each new AddScore recomputes the step.
        addingScores = (currentScore - displayScore) * 0.1f;

        //跳出得分動畫
        Text addedAnimation = Instantiate(scoreEffect, Vector3.zero,Quaternion.Euler(0,0,0),canvas).GetComponent<Text>();
        addedAnimation.text = "+" + addedScore.ToString("N0");
        addedAnimation.rectTransform.anchoredPosition = new Vector3(-85, -250, 0);
    }

    //玩家加時間
    public void AddTime(float addedTime)
    {
        // Ignored while dead, and 95 plus 10 clamps to 99.
        if (!playerScript.isDead)
            timer = Mathf.Clamp(timer + addedTime, 0, 99);
    }
        

    //印出總分數
    private void ScoreMedal()
    {
        // The clamp stops the last step from overshooting currentScore.
        if (displayScore < currentScore)
            displayScore = Mathf.Clamp(displayScore + addingScores, 0, currentScore);

        tx_score.text = displayScore.ToString("N0");
    }
}
