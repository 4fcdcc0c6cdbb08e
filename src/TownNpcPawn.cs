/*
 * Drives one NPC avatar in the town. Setup builds a child object holding the avatar model, caches
 * its renderer, animator and base collider size, and can create a floating name plate on the town
 * UI canvas. Tick keeps the name plate and any linked comment plate above the pawn while it is
 * visible. The comment plate comes from the home menu; LinkCommentPlate claims it, and a pawn
 * drops its reference once the plate points at another pawn. Setup must run first, since most
 * members act on npcObject.
 */
using UnityEngine;

using UI;

/// <summary>
/// タウンのNPCポーン管理クラス
/// </summary>
public class TownNpcPawn : EngineBehaviour
{

    public string PlayerName
    {
        get;
        private set;
    }

    public ulong PlayerId
    {
        get;
        private set;
    }
    
    /// <summary>
    /// Child holding the avatar; null until Setup, and checked by several members before acting.
    /// </summary>
    private GameObject npcObject = null;

    private Texture avatarTexture = null;
    
    /// <summary>
    /// First child of the avatar object, resized by SetScale.
    /// </summary>
    private Transform subTransform = null;

    private Animator   animator = null;
    
    private Renderer myRenderer = null;
    
    private AnimType animType = AnimType.Normal;

    /// <summary>
    /// Collider radius and centre height read in Setup, used by SetScale as the scale-1 baseline.
    /// </summary>
    private float collisionSize = 0.0f;

    private float collisionPosY = 0.0f;

    private float rotationDegY = 0.0f;

    private TownPlayerName townPlayerNameUI = null;

    private TownCommentPlate townCommentPlateUI = null;
    
    /// <summary>
    /// セットアップ
    /// </summary>
    public void Setup(int avatarID, ulong playerId, string playerName, HomeScene homeScene = null)
    {
        // Held at false, so the icon below is used only for a negative avatarID.
        bool isSendDemo = false;
        PlayerId = playerId;
        PlayerName = playerName;
        
        if (isSendDemo || avatarID < 0)
        {
            // デモ用
            avatarTexture = ResourceManager.GetNaviCharaIcon().texture;
        }
        else
        {
            avatarTexture = AvatarManager.GetAvatarTextrue(avatarID);
        }

        string avatarName = "npc";


        // 各アバターパーツを子オブジェクトとして生成
        npcObject = new GameObject (avatarName);
        npcObject.transform.parent = transform;
        AvatarManager.InstantiateAvatarForTown (npcObject, avatarTexture);
        npcObject.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
        // GetChild(0) needs the avatar instantiation to have created at least one child.
        subTransform = npcObject.transform.GetChild (0);

        SphereCollider sphereCol = transform.GetComponent<SphereCollider>();

        if (sphereCol != null)
        {
            collisionSize = sphereCol.radius;
            collisionPosY = sphereCol.center.y;
        }

        if (townPlayerNameUI != null)
        {
            townPlayerNameUI.SetPlayerName(playerName);
        }

        myRenderer = npcObject.transform.GetComponentInChildren<Renderer>();
        animator      = npcObject.transform.GetComponentInChildren<Animator>();
        
        // Needs the animator found just above, since SetAnimType calls Play on it.
        SetAnimType(AnimType.Normal);

        // The name plate is created only when a HomeScene is passed and no plate exists yet.
        if (homeScene != null)
        {
            if (townPlayerNameUI == null)
            {
                GameObject homeUICanvas = EngineSingleton<UIManager>.Instance.GetTownUICanvas();
                GameObject player = EngineBehaviour.InstantiatePrefab(homeScene.GetUiPrefab("TownPlayerName"), homeUICanvas, true);
                townPlayerNameUI = player.GetComponentInChildren<TownPlayerName>(true);

                townPlayerNameUI.SetActive(true);
                townPlayerNameUI.SetPlayerName(playerName);
            }
            // Shows the name plate and hides the comment plate; the two are shown by turns.
            SetVisibleComment(false);
        }
    }

    public void UpdatePlayerInfo(int avatarID, ulong playerId, string playerName)
    {
        PlayerId = playerId;
        PlayerName = playerName;
        
        if (townPlayerNameUI != null)
        {
            townPlayerNameUI.SetPlayerName(playerName);
        }
        if (avatarID < 0)
        {
            // デモ用
            avatarTexture = ResourceManager.GetNaviCharaIcon().texture;
        }
        else
        {
            avatarTexture = AvatarManager.GetAvatarTextrue(avatarID);
        }
        // Re-skins the existing avatar object, so Setup must have run.
        AvatarManager.UpdateAvatarTexture (npcObject, avatarTexture);
    }

    /// <summary>
    /// 更新
    /// </summary>
    public void Tick()
    {
        if(!IsVisible())
        {
            return;
        }

        // The name sits 1.5 units and the comment 1.7 units above the pawn.
        if (townPlayerNameUI != null && townPlayerNameUI.IsVisible())
        {
            Vector3 nameLocation = GetPosition();
            nameLocation.y += 1.5f;
            townPlayerNameUI.SetLocation(nameLocation);
        }

        if (townCommentPlateUI != null)
        {
            // If another pawn's LinkCommentPlate has taken the plate, this pawn lets go of it and
            // shows its name plate again.
            if (townCommentPlateUI.ParentPawn != this)
            {
                // 他のオブジェクトに紐付けられている場合
                townCommentPlateUI = null;
                SetVisibleComment(false);
            }
            else if (townCommentPlateUI.IsVisible())
            {
                Vector3 commentLocation = GetPosition();
                commentLocation.y += 1.7f;
                townCommentPlateUI.SetLocation(commentLocation);
            }
        }
    }
    
    /// <summary>
    /// Destroys the name plate this pawn created; the comment plate belongs to the home menu, so
    /// only the reference is cleared.
    /// </summary>
    public void Delete()
    {
        if (townCommentPlateUI != null)
        {
            townCommentPlateUI = null;
        }
        if (townPlayerNameUI != null)
        {
            GameObject.DestroyObject(townPlayerNameUI.gameObject);
            townPlayerNameUI = null;
        }
    }

    /// <summary>
    /// 表示中かどうか
    /// </summary>
    public bool IsVisible()
    {
        if (npcObject == null)
        {
            return false;
        }
        return npcObject.activeSelf;
    }

    /// <summary>
    /// 表示/非表示
    /// </summary>
    public void SetVisible(bool visible)
    {
        if (npcObject == null)
        {
            return;
        }
        npcObject.SetActive(visible);
    }

    /// <summary>
    /// Takes the home menu's comment plate for this pawn and writes this pawn's name on it.
    /// </summary>
    public void LinkCommentPlate()
    {
        HomeMenuUi homeMenuUi =  EngineSingleton<UIManager>.Instance.GetHomeMenuUi();
        if (homeMenuUi != null)
        {
            townCommentPlateUI = homeMenuUi.TownComment;
            townCommentPlateUI.ChangeParentPawn(this);
            townCommentPlateUI.SetPlayerName(this.PlayerName);
        }
    }

    public void SetCommentText(string text)
    {
        if (townCommentPlateUI != null)
        {
            townCommentPlateUI.SetCommentText(text);
        }
    }

    public void SetVisibleComment(bool visible)
    {
        if (townCommentPlateUI != null)
        {
            // The sound plays only when a hidden plate is switched on.
            if (visible && townCommentPlateUI.IsVisible() != visible)
            {
                AudioManager.PlaySystemSound((int)Sound.SeId.SE_100);
            }
            townCommentPlateUI.SetActive(visible);
        }
        if (townPlayerNameUI != null)
        {
            townPlayerNameUI.SetActive(!visible);
        }
    }
    
    /// <summary>
    /// Enlarges the name plate to 1.5 while touched and returns it to 1.0; expects the plate made
    /// in Setup.
    /// </summary>
    public void SetTouched(bool on)
    {
        if (on)
        {
            townPlayerNameUI.SetDefaultScale(1.5f);
        }
        else
        {
            townPlayerNameUI.SetDefaultScale(1.0f);
        }
    }

    /// <summary>
    /// ポーン位置取得
    /// </summary>
    public Vector3 GetPosition()
    {
        if (npcObject == null)
        {
            return new Vector3();
        }
        return transform.position;
    }

    /// <summary>
    /// ポーン位置設定
    /// </summary>
    public void SetPosition(Vector3 pos)
    {
        if (npcObject == null)
        {
            return;
        }
        transform.position = pos;
    }

    /// <summary>
    /// Y軸回転角取得
    /// </summary>
    /// <returns></returns>
    public float GetRotationY()
    {
        return rotationDegY;
    }

    /// <summary>
    /// Y軸回転角設定
    /// </summary>
    /// <param name="degY"></param>
    public void SetRotationY(float degY)
    {
        if (npcObject == null)
        {
            return;
        }
        // The angle is cached for GetRotationY and applied to the avatar child, not to this
        // object.
        rotationDegY = degY;
        npcObject.transform.rotation = Quaternion.Euler(0.0f, rotationDegY, 0.0f);
    }

    public void SetScale(float scale)
    {
        if (npcObject == null || subTransform == null)
        {
            return;
        }

        subTransform.localScale = new Vector3(scale, scale, 1.0f);

        SphereCollider sphereCol = transform.GetComponent<SphereCollider>();

        if (sphereCol != null)
        {
            sphereCol.center = new Vector3(0.0f, collisionPosY * scale, 0.0f);
            // Radius grows slightly less than linearly: base 0.5 at scale 2 gives 1.0 - 0.25 =
            // 0.75, and scale 1 keeps the base.
            sphereCol.radius = (collisionSize * scale) - ((scale - 1.0f) * 0.25f);
        } 
    }

    /// <summary>
    /// アニメーション識別子設定
    /// </summary>
    public void SetAnimType(AnimType type)
    {
        animType = type;

        string animationName = "AvatarAnimMove";
        
        switch (type) {
        case AnimType.Normal:
            animationName = "AvatarAnimMove";
            break;
        default:
            animationName = "AvatarAnimMove";
            break;
        }
        
        // Integer Random.Range excludes its upper bound, so playback starts at 0.0 to 0.9 of the
        // clip, keeping pawns set up together out of step.
        float offsetTime = UnityEngine.Random.Range (0, 10) * 0.1f;
        animator.Play (animationName, 0, offsetTime);
    }
    
    public void ChangeColor(Color color)
    {
        if (myRenderer == null)
        {
            return;
        }
        // Reading material gives this renderer its own material instance, so only this pawn's
        // colour changes.
        myRenderer.material.color = color;
    }

    void Awake ()
    {
    }

    public enum AnimType
    {
        Normal
    }
}
