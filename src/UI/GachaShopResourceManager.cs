/*
 * Holds the gacha screen's material entries, assigned in the inspector, and indexes them by
 * GachaId. Awake copies GachaStruct and TutorialGachaStruct into two dictionaries, so lookups by
 * id work only after Awake. A GachaId repeated within one array makes Dictionary.Add throw.
 * Methods that take an index read the GachaStruct array directly, in its inspector order.
 */
using System.Collections.Generic;
using UnityEngine;
using Machikoro;

namespace UI
{

	/// <summary>
	/// ガチャ画面のマテリアルをまとめたクラス
	/// </summary>
	public class GachaShopResourceManager : EngineBehaviour
	{

		public EachGachaShopMaterial[] GachaStruct;
		public EachGachaShopMaterial[] TutorialGachaStruct;


		public Dictionary<int, EachGachaShopMaterial> GachaList;
		public Dictionary<int, EachGachaShopMaterial> TutorialGachaList;

		void Awake()
		{
			GachaList = new Dictionary<int, EachGachaShopMaterial>();
			for (int i = 0; i < GachaStruct.Length; i++)
			{
				GachaList.Add(GachaStruct[i].GachaId, GachaStruct[i]);
			}

			TutorialGachaList = new Dictionary<int, EachGachaShopMaterial>();
			for (int i = 0; i < TutorialGachaStruct.Length; i++)
			{
				TutorialGachaList.Add(TutorialGachaStruct[i].GachaId, TutorialGachaStruct[i]);
			}
		}

		/// <summary>
		/// ガチャの種類名を返す
		/// </summary>
		/// <param name="type">ガチャのタイプ</param>
		/// <returns>ガチャの種類名</returns>
		public EachGachaShopMaterial.GachaSubType GetGachaSubType(GachaType type)
		{
			// Casts the type to an id key; a type with no matching entry throws
			// KeyNotFoundException.
			return GachaList[(int)type].gachaSubType;
		}
		public EachGachaShopMaterial.GachaSubType GetGachaSubType(int gachaId)
		{
			EachGachaShopMaterial material;
			// An unknown id falls back to NormalType instead of throwing.
			if (GachaList.TryGetValue(gachaId, out material))
			{
				return GachaList[gachaId].gachaSubType;
			}
			return EachGachaShopMaterial.GachaSubType.NormalType;
		}

		/// <summary>
		/// ガチャの素材を取得
		/// </summary>
		/// <param name="gachaId"></param>
		/// <returns></returns>
		public EachGachaShopMaterial GetGachaShopMaterial(int gachaId)
		{
			// An id missing from GachaList throws KeyNotFoundException; tutorial entries are kept
			// in the separate TutorialGachaList.
			return GachaList[gachaId];
		}

		/// <summary>
		/// チュートリアルガチャの素材を取得
		/// </summary>
		/// <param name="TutorialGachaId"></param>
		/// <returns></returns>
		public EachGachaShopMaterial GetTutorialGachaShopMaterial(int TutorialGachaId)
		{
			return TutorialGachaList[TutorialGachaId];
		}

		/// <summary>
		/// ガチャの種類名を返す
		/// </summary>
		/// <param name="index">表示indexの番号</param>
		/// <returns>ガチャの種類名</returns>
		public GachaType GetGachaType(int index)
		{
			return GachaType.None;
		}

		/// <summary>
		/// ガチャのIDを返す
		/// </summary>
		/// <param name="index">表示indexの番号</param>
		/// <returns>ガチャのID</returns>
		public int GetGachaId(int index)
		{
			return GachaStruct[index].GachaId;
		}

		/// <summary>
		/// ガチャの数を返す
		/// </summary>
		/// <returns>ガチャの数</returns>
		public int GetGachaListCount()
		{
			return GachaStruct.Length;
		}

		/// <summary>
		/// ガチャのindexを返す
		/// </summary>
		/// <param name="GachaId">ガチャID</param>
		/// <returns>ガチャのindex値</returns>
		public int GetGachaIndex(int GachaId)
		{
			for (int index = 0; index < GachaStruct.Length; ++index)
			{
				if (GachaStruct[index].GachaId == GachaId)
				{
					return index;
				}
			}

			// An id that is not found gives index 0, the same as the first entry, so callers
			// cannot tell the two apart.
			return 0;
		}

		/// <summary>
		/// チュートリアルガチャの素材か調べる
		/// </summary>
		/// <returns>チュートリアルガチャの素材ならtrue</returns>
		public bool isTutorialMaterial(int gachaId)
		{
			EachGachaShopMaterial material;
			// Looks only in the tutorial dictionary.
			if(TutorialGachaList.TryGetValue(gachaId, out material))
			{
				return true;
			}
			return false;
		}
	}
}
