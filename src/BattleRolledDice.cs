/*
 * Plays the 3D dice roll for one or two dice and lets the dice be dragged before a roll. SetUpDice
 * must run first: it applies the mesh, material and effects from the dice prefab's BattleDiceInfo,
 * hides both rigs and can create the roll effects. Play then sets the face rotations for the
 * result and starts the roll clips. Update, called every frame, times the sounds and effects of a
 * Miracle roll and swaps its decoy faces for the real ones. Close marks the roll done, and Update
 * hides the rig only once the active animation has stopped. ActivateForDrag, SetDragRotation,
 * SetDragOffset and ShowRollEffect handle the drag phase using stored base positions.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleRolledDice : EngineBehaviour
{
    public GameObject Dice1Root;
    public Animation Dice1Anim;
    public GameObject Dice1Null_1;
    public GameObject Dice1Model_1;
    public GameObject Dice2Root;
    public Animation Dice2Anim;
    public GameObject Dice2Null_1;
    public GameObject Dice2Null_2;
    public GameObject Dice2Model_1;
    public GameObject Dice2Model_2;
    public GameObject[] BoundEffectRoots;
    public GameObject[] StopEffectRoot;
    public GameObject[] MiracleEffectRoot;
    public GameObject RollEffectPrefab;
    /// <summary>
    /// One slot per die, filled only when SetUpDice is called with rollDice true. ShowRollEffect
    /// uses both slots without a null check.
    /// </summary>
    private GameObject[] RollEffect = new GameObject[2];
    /// <summary>
    /// Set by SetUpDice and read in Update for MiracleEffect, so SetUpDice must run before Play.
    /// </summary>
    private BattleDiceInfo diceInfo;
    /// <summary>
    /// isPlaying enables the work in Update for the current roll, and closes records that Close was
    /// called. onFinished clears both.
    /// </summary>
    private bool isPlaying = false;
    private bool closes = false;
    private float animLength;
    /// <summary>
    /// Play sets this to 1. It forms clip names such as "Dice1Controlled1" and, minus one, indexes
    /// MiracleSoundTiming and MiracleEffectTiming.
    /// </summary>
    private int animVariation;
    private int diceNum = 0;

    /// <summary>
    /// Miracle effect instances created in Update, destroyed and cleared in onFinished.
    /// </summary>
    private List<GameObject> miracleEffList = new List<GameObject>();

    /// <summary>
    /// One-shot flags so each Miracle sound and effect fires once per Play. Play resets them.
    /// </summary>
    private bool playedMiracleStart;
    private bool playedMiracleEnd;
    private bool playedMiracleEffect;
    public float[] MiracleSoundTiming;
    public float[] MiracleEffectTiming;
    private int[] diceValues;
    /// <summary>
    /// Countdown in game time before the decoy faces are replaced with the real values during a
    /// controlled clip.
    /// </summary>
    private float miracleSwapTime = 0;

    /// <summary>
    /// Rows are models (0 Dice1Model_1, 1 Dice2Model_1, 2 Dice2Model_2) and columns are face value
    /// minus one. For example, a single die showing 3 uses DiceValueRot[0, 2] = Euler(0,0,0).
    /// Values outside 1 to 6 would go out of range.
    /// </summary>
    public static Quaternion[,] DiceValueRot = new Quaternion[,] 
    {
        {
            Quaternion.Euler(0,0,270), Quaternion.Euler(90,0,0), Quaternion.Euler(0,0,0),
            Quaternion.Euler(180,0,0), Quaternion.Euler(270,0,0), Quaternion.Euler(0,0,90),
        },        
        {
            Quaternion.Euler(0,90,0), Quaternion.Euler(180,0,0), Quaternion.Euler(90,0,0),
            Quaternion.Euler(270,0,0), Quaternion.Euler(0,0,0), Quaternion.Euler(0,270,0),
        },        
        {
            Quaternion.Euler(0,0,270), Quaternion.Euler(90,0,0), Quaternion.Euler(0,0,0),
            Quaternion.Euler(180,0,0), Quaternion.Euler(270,0,0), Quaternion.Euler(0,0,90),
        },
    };

    /// <summary>
    /// Same row and column layout, applied only when miracleSwapTime runs out during a controlled
    /// clip.
    /// </summary>
    public static Quaternion[,] DiceValueMiracleRot = new Quaternion[,] 
    {
        {
            Quaternion.Euler(0,0,180), Quaternion.Euler(0,270,0), Quaternion.Euler(0,0,270),
            Quaternion.Euler(0,0,90), Quaternion.Euler(0,90,0), Quaternion.Euler(0,0,0),
        },        
        {
            Quaternion.Euler(0,0,0), Quaternion.Euler(0,90,0), Quaternion.Euler(0,0,90),
            Quaternion.Euler(0,0,270), Quaternion.Euler(0,270,0), Quaternion.Euler(0,180,0),
        },        
        {
            Quaternion.Euler(0,90,0), Quaternion.Euler(180,0,0), Quaternion.Euler(90,0,0),
            Quaternion.Euler(270,0,0), Quaternion.Euler(0,0,0), Quaternion.Euler(0,270,0),
        },
    };

    /// <summary>
    /// Checks both Animation components, whichever rig is active.
    /// </summary>
    public bool IsPlaying
    {
        get
        {
            return (Dice1Anim.isPlaying || Dice2Anim.isPlaying);
        }
    }

    /// <summary>
    /// Matches by clip name built from animVariation, for example "Dice2Controlled1" for two dice.
    /// </summary>
    public bool IsPlayingMiracle
    {
        get
        {
            return (Dice1Anim.IsPlaying("Dice1Controlled" + animVariation) || Dice2Anim.IsPlaying("Dice2Controlled" + animVariation));
        }
    }
    public bool IsPlayingMiracleFail
    {
        get
        {
            return (Dice1Anim.IsPlaying("Dice1ControlMiss" + animVariation) || Dice2Anim.IsPlaying("Dice2ControlMiss" + animVariation));
        }
    }

    /// <summary>
    /// 奇跡アニメーションの長さを返す
    /// </summary>
    public float MiracleAnimLength
    {
        get
        {
            return animLength;
        }
    }

    /// <summary>
    /// True for any count other than 2, including 0.
    /// </summary>
    private bool isDiceNumOne
    {
        get { return (diceNum != 2); }
    }

    // 飾り付けるだけ
    public void SetUpDice(int diceId, bool rollDice)
    {
        // The prefab must carry a BattleDiceInfo component, because its fields are used right
        // below without a check.
        GameObject prefab = ResourceManager.GetDicePrefab(diceId);
        diceInfo = prefab.GetComponent<BattleDiceInfo>();

        // ダイスを設定する
        MeshFilter meshf = Dice1Model_1.GetComponent<MeshFilter>();
        if (meshf != null)
        {
            meshf.mesh = diceInfo.DiceModel;
        }
        MeshRenderer meshr = Dice1Model_1.GetComponent<MeshRenderer>();
        if (meshr != null)
        {
            meshr.sharedMaterial = diceInfo.DiceMaterial;
        }

        meshf = Dice2Model_1.GetComponent<MeshFilter>();
        if (meshf != null)
        {
            meshf.mesh = diceInfo.DiceModel;
        }
        meshr = Dice2Model_1.GetComponent<MeshRenderer>();
        if (meshr != null)
        {
            meshr.sharedMaterial = diceInfo.DiceMaterial;
        }

        meshf = Dice2Model_2.GetComponent<MeshFilter>();
        if (meshf != null)
        {
            meshf.mesh = diceInfo.DiceModel;
        }
        meshr = Dice2Model_2.GetComponent<MeshRenderer>();
        if (meshr != null)
        {
            meshr.sharedMaterial = diceInfo.DiceMaterial;
        }

        // エフェクトを設定する
        if (diceInfo.BoundEffect != null)
        {
            for (int i = 0; i < BoundEffectRoots.Length; i++)
            {
                InstantiatePrefab(diceInfo.BoundEffect, BoundEffectRoots[i], false);
            }
        }

        if (diceInfo.StopEffect != null)
        {
            for (int i = 0; i < StopEffectRoot.Length; i++)
            {
                InstantiatePrefab(diceInfo.StopEffect, StopEffectRoot[i], false);
            }
        }

        if (diceInfo.TrailEffect != null)
        {
            // One trail per die, parented to the die's null so it follows the die's motion.
            InstantiatePrefab(diceInfo.TrailEffect, Dice1Null_1, false);
            InstantiatePrefab(diceInfo.TrailEffect, Dice2Null_1, false);
            InstantiatePrefab(diceInfo.TrailEffect, Dice2Null_2, false);
        }

        // 起動時は見えなくしておく
        Dice1Root.SetActive(false);
        Dice2Root.SetActive(false);

        // Without rollDice the RollEffect slots stay empty, so ShowRollEffect must not be called
        // in that case.
        if (rollDice)
        {
            RollEffect[0] = InstantiatePrefab(RollEffectPrefab, Dice1Root, false).gameObject;
            RollEffect[0].gameObject.SetActive(false);
            RollEffect[1] = InstantiatePrefab(RollEffectPrefab, Dice1Root, false).gameObject;
            RollEffect[1].gameObject.SetActive(false);
        }
    }

    // diceNum : ダイスの個数 （そのままダイスの見え方に影響します）
    // diceValues : ダイスの固定値
    public void Play(int diceNum, int[] diceValues, EDiceRollType rollType)
    {
        // Clears any pending Close from an earlier roll so the new roll is not hidden early.
        isPlaying = true;
        closes = false;

        this.diceNum = diceNum;
        this.diceValues = diceValues;

        // A Miracle roll first shows decoy faces. Update later turns the dice to the real values.
        if (rollType == EDiceRollType.Miracle)
        {
            int[] nexts = new int[2];
            nexts[0] = diceValues[0];
            nexts[1] = diceValues[1];
            
            // Draws again until the first decoy face differs from the real first value.
            while (nexts[0] == diceValues[0])
            {
                nexts[0] = Random.Range(1, 6);
            }

            // The second die is drawn only when a second value is given. It is redrawn until the
            // decoy sum differs from the real sum. For example, with a real roll of 3+4=7 and a
            // first decoy of 2, a second decoy of 5 is rejected.
            if (diceValues[1] >= 1)
            {
                nexts[1] = Random.Range(1, 6);
                while (nexts[0] + nexts[1] == diceValues[0] + diceValues[1])
                {
                    nexts[1] = Random.Range(1, 6);
                }
            }

            if (nexts[0] >= 1)
            {
                int val = nexts[0];
                // Both rigs get the first die's face, even though only one root becomes visible.
                Dice1Model_1.transform.localRotation = DiceValueRot[0, val - 1];
                Dice2Model_1.transform.localRotation = DiceValueRot[1, val - 1];
            }
            if (nexts[1] >= 1)
            {
                int val = nexts[1];                
                Dice2Model_2.transform.localRotation = DiceValueRot[2, val - 1];
            }

            miracleSwapTime = 0f;
        }
        else
        {
            // diceValues needs at least two entries even for a single die. A value below 1 leaves
            // that model's rotation as it was.
            if (diceValues[0] >= 1)
            {
                int val = diceValues[0];
                Dice1Model_1.transform.localRotation = DiceValueRot[0, val - 1];
                Dice2Model_1.transform.localRotation = DiceValueRot[1, val - 1];
            }

            if (diceValues[1] >= 1)
            {
                int val = diceValues[1];
                Dice2Model_2.transform.localRotation = DiceValueRot[2, val - 1];
            }
        }


        int diceIndex = (isDiceNumOne) ? 0 : 1;
        // Any diceNum other than 1 or 2 hides both rigs and starts no clip.
        Dice1Root.SetActive(diceNum == 1);
        Dice2Root.SetActive(diceNum == 2);

        playedMiracleStart = false;
        playedMiracleEnd = false;
        playedMiracleEffect = false;

        animVariation = 1;
        // Only the controlled clip's length is added, so MiracleAnimLength stays 0 for non-Miracle
        // rolls.
        animLength = 0;

        if (diceNum == 1)
        {
            // The base roll clip starts at once. A controlled clip queued with CompleteOthers
            // starts only after the base clip ends.
            Dice1Anim.PlayQueued("Dice1", QueueMode.PlayNow);
            string anim = string.Empty;

            // Only Miracle adds a follow-up clip. Other roll types play just the base clip.
            switch (rollType)
            {
                case EDiceRollType.Miracle: anim = "Dice1Controlled" + animVariation; break;
            }

            if (!string.IsNullOrEmpty(anim))
            {
                Dice1Anim.PlayQueued(anim, QueueMode.CompleteOthers);
                animLength += Dice1Anim.GetClip(anim).length;
            }
        }
        else if (diceNum == 2)
        {
            Dice2Anim.PlayQueued("Dice2", QueueMode.PlayNow);
            string anim = string.Empty;

            switch (rollType)
            {
                case EDiceRollType.Miracle: anim = "Dice2Controlled" + animVariation; break;
            }

            if (!string.IsNullOrEmpty(anim))
            {
                Dice2Anim.PlayQueued(anim, QueueMode.CompleteOthers);
                animLength += Dice2Anim.GetClip(anim).length;
            }
        }
    }

    /// <summary>
    /// Hides nothing by itself. Update calls onFinished once the active rig's clip has stopped, so
    /// Close may be called before or after the animation ends.
    /// </summary>
    public void Close()
    {
        closes = true;
    }

    void onFinished()
    {
        Dice1Root.SetActive(false);
        Dice2Root.SetActive(false);

        for (int i = 0; i < miracleEffList.Count; i++)
        {
            UnityEngine.Object.DestroyObject(miracleEffList[i]);
        }
        miracleEffList.Clear();

        isPlaying = false;
        closes = false;
    }

    void Update()
    {        
        // While a roll is active, each frame first handles the controlled or miss clip, then
        // checks for completion.
        if (isPlaying)
        {
            if (IsPlayingMiracle)
            {
                float play = GetMiracleAnimPlayTime();

                // On the first frame of the controlled clip, plays the start sound and arms a 0.05
                // s timer for the face swap.
                if (!playedMiracleStart)
                {
                    AudioManager.PlaySystemSound(537, 1f, false);
                    playedMiracleStart = true;
                    miracleSwapTime = 0.05f;
                }

                if (miracleSwapTime > 0)
                {
                    // Counts down with Engine.GameDeltaTime. With a 0.016 s frame, the swap
                    // happens on the fourth frame, when 0.05 − 4×0.016 drops below 0.
                    miracleSwapTime -= Engine.GameDeltaTime;
                    if (miracleSwapTime <= 0)
                    {
                        if (diceValues[0] >= 1)
                        {
                            int val = diceValues[0];
                            Dice1Model_1.transform.localRotation = DiceValueMiracleRot[0, val - 1];
                            Dice2Model_1.transform.localRotation = DiceValueMiracleRot[1, val - 1];
                        }

                        if (diceValues[1] >= 1)
                        {
                            int val = diceValues[1];
                            Dice2Model_2.transform.localRotation = DiceValueMiracleRot[2, val - 1];
                        }
                    }
                }

                // Compares against clip time, not real time, so the end sound follows the clip
                // even when playback speed differs. Each flag makes the sound or effect fire once.
                if (!playedMiracleEnd && play >= MiracleSoundTiming[animVariation - 1])
                {
                    AudioManager.PlaySystemSound(538, 1f, false);
                    playedMiracleEnd = true;
                }
                if (!playedMiracleEffect && play >= MiracleEffectTiming[animVariation - 1])
                {
                    if (diceInfo.MiracleEffect != null)
                    {
                        // One effect on root 0 for a single die, or two effects on roots 1 and 2
                        // for two dice, so MiracleEffectRoot needs three entries.
                        if (diceNum == 1)
                        {
                            miracleEffList.Add(InstantiatePrefab(diceInfo.MiracleEffect, MiracleEffectRoot[0], false));
                        }
                        else if (diceNum == 2)
                        {
                            miracleEffList.Add(InstantiatePrefab(diceInfo.MiracleEffect, MiracleEffectRoot[1], false));
                            miracleEffList.Add(InstantiatePrefab(diceInfo.MiracleEffect, MiracleEffectRoot[2], false));
                        }
                    }
                    playedMiracleEffect = true;
                }
            }
            else if (IsPlayingMiracleFail)
            {
                // The miss clip has no face swap and no effect, only a start sound and a differing
                // end sound at the same timing entry.
                float play = GetMiracleFailAnimPlayTime();

                if (!playedMiracleStart)
                {
                    AudioManager.PlaySystemSound(537, 1f, false);
                    playedMiracleStart = true;
                }

                if (!playedMiracleEnd && play >= MiracleSoundTiming[animVariation - 1])
                {                                        
                    AudioManager.PlaySystemSound(539, 1f, false);
                    playedMiracleEnd = true;
                }
            }

            // Only the active rig's animation is checked. onFinished runs on the first frame where
            // that clip has stopped and closes is set.
            if (diceNum == 1)
            {
                if (!Dice1Anim.isPlaying)
                {
                    if (closes)
                    {
                        onFinished();
                    }
                }
            }
            else if (diceNum == 2)
            {
                if (!Dice2Anim.isPlaying)
                {
                    if (closes)
                    {
                        onFinished();
                    }
                }
            }
        }
    }

    /// <summary>
    /// 奇跡アニメーションの再生時間を返す
    /// 再生されていなければ0
    /// </summary>
    private float GetMiracleAnimPlayTime()
    {
        // Walks the component's AnimationStates for the current controlled clip. It returns 0 when
        // that clip is not found or its time is still 0, as on its very first frame.
        if (diceNum == 1)
        {
            foreach (AnimationState anim in Dice1Anim)
            {
                if (anim.clip.name == "Dice1Controlled" + animVariation)
                {
                    if (anim.time > 0)
                    {
                        return anim.time;
                    }
                }
            }
        }
        else if (diceNum == 2)
        {
            foreach (AnimationState anim in Dice2Anim)
            {
                if (anim.clip.name == "Dice2Controlled" + animVariation)
                {
                    if (anim.time > 0)
                    {
                        return anim.time;
                    }
                }
            }
        }
        return 0f;
    }

    /// <summary>
    /// 奇跡失敗アニメーションの再生時間を返す
    /// 再生されていなければ0
    /// </summary>
    private float GetMiracleFailAnimPlayTime()
    {
        if (diceNum == 1)
        {
            foreach (AnimationState anim in Dice1Anim)
            {
                if (anim.clip.name == "Dice1ControlMiss" + animVariation)
                {
                    if (anim.time > 0)
                    {
                        return anim.time;
                    }
                }
            }
        }
        else if (diceNum == 2)
        {
            foreach (AnimationState anim in Dice2Anim)
            {
                if (anim.clip.name == "Dice2ControlMiss" + animVariation)
                {
                    if (anim.time > 0)
                    {
                        return anim.time;
                    }
                }
            }
        }
        return 0f;
    }

    public int DragDiceNum { get; private set; }

    /// <summary>
    /// Shows the rig for the given count at a fixed height of 10 and resets its root. Positions are
    /// set in world space, while rotation and scale are local.
    /// </summary>
    public void ActivateForDrag(int diceNum)
    {
        DragDiceNum = diceNum;

        // Two dice sit 4.375 to each side of center, so they are 8.75 apart.
        float posOff = 4.375f;
        Quaternion rot = Quaternion.AngleAxis(-60, Vector3.up);

        Dice1Root.SetActive(diceNum == 1);
        if (Dice1Root.activeSelf)
        {
            Dice1Pos = Vector3.up * 10f;
            Dice1Root.transform.localPosition = Vector3.zero;
            Dice1Root.transform.localRotation = Quaternion.identity;
            Dice1Null_1.transform.position = Dice1Pos;
            Dice1Null_1.transform.localRotation = rot;
            Dice1Null_1.transform.localScale = Vector3.one * 2.5f;
        }

        Dice2Root.SetActive(diceNum == 2);
        if (Dice2Root.activeSelf)
        {
            // Dice1Pos is reused as the left die's base in two-dice mode, and SetDragOffset relies
            // on this.
            Dice1Pos = Vector3.up * 10f + Vector3.left * posOff;
            Dice2Pos = Vector3.up * 10f + Vector3.right * posOff;
            Dice2Root.transform.localPosition = Vector3.zero;
            Dice2Root.transform.localRotation = Quaternion.identity;
            Dice2Null_1.transform.position = Dice1Pos;
            Dice2Null_1.transform.localRotation = rot;
            Dice2Null_1.transform.localScale = Vector3.one * 2.5f;
            Dice2Null_2.transform.position = Dice2Pos;
            // The second die gets an extra -90° turn about forward, so the two dice do not show
            // the same face.
            Dice2Null_2.transform.localRotation = rot * Quaternion.AngleAxis(-90f, Vector3.forward);
            Dice2Null_2.transform.localScale = Vector3.one * 2.5f;
        }
    }

    /// <summary>
    /// Base positions stored by ActivateForDrag. SetDragOffset adds to these, so offsets do not
    /// pile up from call to call.
    /// </summary>
    Vector3 Dice1Pos;
    Vector3 Dice2Pos;

    public void SetDragRotation(Vector3 axis, float rot)
    {
        if (Dice1Root.activeSelf)
        {
            // Multiplying on the left applies the turn in the parent's frame and adds to the
            // current rotation. Calling twice with 10° gives 20°.
            Dice1Null_1.transform.localRotation = Quaternion.AngleAxis(rot, axis) * Dice1Null_1.transform.localRotation;
        }

        if (Dice2Root.activeSelf)
        {
            Dice2Null_1.transform.localRotation = Quaternion.AngleAxis(rot, axis) * Dice2Null_1.transform.localRotation;
            Dice2Null_2.transform.localRotation = Quaternion.AngleAxis(rot, axis) * Dice2Null_2.transform.localRotation;
        }
    }
    /// <summary>
    /// offs needs one entry for one die and two for two dice. Each call sets positions from the
    /// stored base plus these offsets.
    /// </summary>
    public void SetDragOffset(Vector3[] offs)
    {
        if (Dice1Root.activeSelf)
        {
            Dice1Null_1.transform.position = Dice1Pos + offs[0];
        }

        if (Dice2Root.activeSelf)
        {
            Dice2Null_1.transform.position = Dice1Pos + offs[0];
            Dice2Null_2.transform.position = Dice2Pos + offs[1];
        }
    }

    public void ShowRollEffect(bool set)
    {
        // When particles are limited, both effects are hidden whatever value set has.
        if (QualityManager.LimitParticles)
        {
            RollEffect[0].SetActive(false);
            RollEffect[1].SetActive(false);
        }
        else
        {
            if (!set)
            {
                RollEffect[0].SetActive(false);
                RollEffect[1].SetActive(false);
                return;
            }
            if (Dice1Root.activeSelf)
            {
                // SetParent with worldPositionStays false keeps the effect's local offset, so it
                // sits on the die's null and moves with it.
                RollEffect[0].transform.SetParent(Dice1Null_1.transform, false);				
                RollEffect[0].SetActive(set);
                RollEffect[1].SetActive(false);
            }

            if (Dice2Root.activeSelf)
            {
                RollEffect[0].transform.SetParent(Dice2Null_1.transform, false);
                RollEffect[0].SetActive(set);

                RollEffect[1].transform.SetParent(Dice2Null_2.transform, false);
                RollEffect[1].SetActive(set);
            }
        }
    }
}
