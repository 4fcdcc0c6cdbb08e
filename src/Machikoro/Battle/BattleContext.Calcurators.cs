/*
 * Holds the per-dice-value income simulation data. PlayerDiceSimulation keeps one
 * DiceValueSimulation for each index 0 to 12, and each of those has five IncomeInfo slots. Clear
 * resets them to a starting coin amount before a simulation fills them. IncomeInfo turns a base
 * income and a set of percentage bonuses into one signed coin amount. DiceValueSimulation.Copy
 * deep-copies those slots, so a copy does not share IncomeInfo objects with its source.
 */
using System;
using System.Collections.Generic;

namespace Machikoro.Battle
{
    public class DiceSimInfo
    {
        public List<int> PlayersIncome;
        public Fixed Bonus;
        public bool IsUndetermined = false;
    }

    /// <summary>
    /// 各ダイスの数における、プレイヤーのお金と収入の情報を格納する為のクラス。
    /// </summary>
    public class DiceValueSimulation
    {
        public int Coins;
        public int Income;
        public bool IsUnspecified = false;

		/// <summary>
		/// Set by DiceSimulationUtil.FinalizeSimulation when the rolling player's projected coins
		/// cover the cheapest inactive landmark.
		/// </summary>
		public bool IsReach = false;
        public bool IsWarning = false;
        public bool IsUndetermined = false;
        public bool IsBlockedAtivatingLandmark = false; // ランドマークを立てられない mk2_21_santahe

        // ここから下は、IncomeInfoクラスで管理する為に格納しておく。
        public IncomeInfo[] IncomeInfos;

        public void Copy(DiceValueSimulation src)
        {
            Income = src.Income;
            Coins = src.Coins;
            IsUnspecified = src.IsUnspecified;
			IsReach = src.IsReach;
            IsWarning = src.IsWarning;
            IsUndetermined = src.IsUndetermined;
            IsBlockedAtivatingLandmark = src.IsBlockedAtivatingLandmark;

            // The loop length comes from this object's own array, so src.IncomeInfos must be at
            // least as long; null entries in src stay null here instead of becoming empty infos.
            for(int i = 0; i < IncomeInfos.Length; i++)
            {
                if(src.IncomeInfos[i] == null)
                {
                    IncomeInfos[i] = null;
                    continue;
                }
                IncomeInfos[i] = new IncomeInfo();
                IncomeInfos[i].Copy(src.IncomeInfos[i]);
            }
        }
    }

    public class IncomeInfo
    {
        public int BaseIncome;
        public int IncomeTimes = 1;
        public Fixed IncomeBonus = Fixed.FromPercent(0);
        public bool IgnoreBonus = false;
        public bool Suspended = false;
		public bool IsTaken = false;

        public Fixed LandmarkBonus = Fixed.FromPercent(0);
        public Fixed ComboBonus = Fixed.FromPercent(0);
        public Fixed SupportEffect = Fixed.FromPercent(0);
        public Fixed MagicEffect = Fixed.FromPercent(0);
        public Fixed PeripheralEffect = Fixed.FromPercent(0);
        public Fixed DiceEffect = Fixed.FromPercent(0);
        public Fixed ItemEffect = Fixed.FromPercent(0);

        public void Copy(IncomeInfo src)
        {
            if(src == null)
                return;

            BaseIncome = src.BaseIncome;
            IncomeTimes = src.IncomeTimes;
            IncomeBonus = src.IncomeBonus;
            Suspended = src.Suspended;
            IgnoreBonus = src.IgnoreBonus;
            IsTaken = src.IsTaken;

            LandmarkBonus       = src.LandmarkBonus;
            ComboBonus          = src.ComboBonus;
            SupportEffect       = src.SupportEffect;
            MagicEffect         = src.MagicEffect;
            PeripheralEffect    = src.PeripheralEffect;
            DiceEffect          = src.DiceEffect;
            ItemEffect          = src.ItemEffect;
        }

        public int CalcEffectedIncome(bool IgnoreSuepended = false)
        {
            Fixed TotalEffect = Fixed.One + this.CalcTotalEffect();
            
            // Multiplies the base income by IncomeBonus, IncomeTimes and Fixed.One plus the summed
            // effects, takes the Int part and clamps it to ±99999; with IncomeTimes 2 the product
            // doubles before clamping.
            int income = (this.BaseIncome * this.IncomeBonus * this.IncomeTimes * TotalEffect).Int;
            income = Math.Min(income, 99999);
            income = Math.Max(income, -99999);

            // 発動取りやめ状態である場合は 0 にする
            if (!IgnoreSuepended)
            {
                // Suspension forces zero unless the caller passes IgnoreSuepended, which keeps the
                // computed amount.
                if (Suspended)
                {
                    income = 0;
                }
            }

            // Taken income is reported as negative, so a clamped 500 becomes -500; the sign flip
            // happens after clamping and suspension.
            return this.IsTaken ? -income : income;
        }

        public Fixed CalcTotalEffect()
        {
            Fixed TotalEffect = Fixed.FromPercent(0);
            // IgnoreBonus drops every listed effect, leaving only the base multiplication with
            // Fixed.One.
            if (this.IgnoreBonus)
            {
                return TotalEffect;
            }

            TotalEffect += ComboBonus;
            TotalEffect += LandmarkBonus;
            TotalEffect += SupportEffect;
            TotalEffect += MagicEffect;
            TotalEffect += PeripheralEffect;
            TotalEffect += DiceEffect;
            TotalEffect += ItemEffect;
           

            // The summed effects are clamped to the range -1000 to 99990 permil. For example, a
            // 20% combo bonus plus a 10% landmark bonus gives 300 permil, well inside the range.
            TotalEffect = Fixed.FromPermil(Math.Min(TotalEffect.Permil, 99990));
            TotalEffect = Fixed.FromPermil(Math.Max(TotalEffect.Permil, -1000));

            return TotalEffect;
        }
    }


    /// <summary>
    /// 各プレイヤーが、シミュレートしているプレイヤーに受け取るまたは支払うお金の情報を格納する為のクラス。
    /// </summary>
    public class PlayerDiceSimulation
    {
        public DiceValueSimulation[] DiceValues;
        
        public PlayerDiceSimulation()
        {
            // 13 entries, so DiceSimulationUtil can index this array directly with DiceValue.
            DiceValues = new DiceValueSimulation[13];

            for (int i = 0; i < DiceValues.Length; i++)
            {
                DiceValues[i] = new DiceValueSimulation();
                // Five IncomeInfo slots per dice value; DiceSimulationUtil.SetIncomeInfo indexes
                // them by row.
                DiceValues[i].IncomeInfos = new IncomeInfo[5];
            }
        }


        public void Clear(int coins)
        {
            // Every dice value restarts from the same coin amount with income and flags cleared.
            // Income slots are set to null rather than reused, so later writers must supply fresh
            // IncomeInfo objects.
            for (int i = 0; i < DiceValues.Length; ++i)
            {
                DiceValues[i].Income = 0;
                DiceValues[i].Coins = coins;
                DiceValues[i].IsUnspecified = false;
                DiceValues[i].IsReach = false;
                DiceValues[i].IsWarning = false;
                DiceValues[i].IsUndetermined = false;
                DiceValues[i].IsBlockedAtivatingLandmark = false;
                for (int j = 0; j < DiceValues[i].IncomeInfos.Length; j++)
                {
                    DiceValues[i].IncomeInfos[j] = null;
                }
            }
        }
    }
}
