using UnityEngine;

/// <summary>
/// Hub of the game: turns taps and swipes into the player's moves, keeps the camera on the player or
/// on a target, and hands calls on to the player and the UI.
/// </summary>
public class GameManager : MonoBehaviour
{
    static GameManager instance;

    public bool godMode;
    public bool testDriving;
    public bool Follow = true;
    public Transform CameraTarget;

    /// <summary>
    /// From 0 to 1; TileManager turns the path with a chance of its square.
    /// </summary>
    public float DifficultyFactor;
    public float hurdleChance;
    public float rewardChance;

    [SerializeField]
    Player player;

    [SerializeField]
    UIManager uiManager;

    /// <summary>
    /// The player's character models, one per shop item.
    /// </summary>
    [SerializeField]
    GameObject[] characters;

    Vector3 cameraOffset;

    public static GameManager Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType<GameManager>();
            }

            return instance;
        }
    }

    public bool IsReversing
    {
        get { return TimeReversal.Instance.isPlaying; }
    }

    public bool ShallSpawnHurdle
    {
        get { return Random.value < hurdleChance; }
    }

    public bool ShallReward
    {
        get { return Random.value < rewardChance; }
    }

    public int CharacterCount
    {
        get { return characters.Length; }
    }

    public bool EnoughCoins
    {
        get { return Stats.Instance.Coins >= Shop.Instance.SelectedItem.coinsRequired; }
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        cameraOffset = Camera.main.transform.position - player.transform.position;
    }

    void Update()
    {
        // Polled every frame, so the swipe manager sees each press.
        var swipe = SwipeManager.instance.GetSwipeDirection();

        if (!player.locked)
        {
            if (swipe == Swipe.Up)
            {
                player.Jump();
            }
            else if (Input.GetMouseButtonUp(0))
            {
                player.Move();
            }
        }

        var target = CameraTarget ? CameraTarget : Follow ? player.transform : null;

        if (target)
        {
            Camera.main.transform.position = target.position + cameraOffset;
        }
    }

    public void SetModelAt(int index)
    {
        for (var i = 0; i < characters.Length; i++)
        {
            characters[i].SetActive(i == index);
        }

        player.model = characters[index];
    }

    public void UpdateCoinsCounter()
    {
        uiManager.UpdateCoinsCounter();
    }

    public void ShowRevivePanel()
    {
        uiManager.ShowRevivePanel();
    }

    public void CloseShop()
    {
        uiManager.CloseShop();
    }

    public void Die()
    {
        player.Die();
    }
}
