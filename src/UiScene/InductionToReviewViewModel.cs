/*
 * Keeps the review points passed to Setup along with their maximum. On every read, Data searches
 * the client's ReviewPoints for the entry matching that maximum.
 */
using System.Collections.Generic;

namespace UiScene
{
	public class InductionToReviewViewModel : UiSceneViewModel
	{

		public int ReviewPoint { get; private set; }

		public List<int> ReviewPointList { get; private set; }


		/// <summary>
		/// Data does a linear search by point value and returns the first match, or null when none
		/// matches.
		/// </summary>
		public Machikoro.ReviewPointViewModel Data
		{
			get
			{
				var datas	= Machikoro.MachikoroClient.ViewModel.ReviewPoints;
				var cnt		= datas.Count;

				for (int i = 0 ; i < cnt ; i++)
				{
					if ((int)datas[i].Point == ReviewPoint)
					{
						return datas[i];
					}
				}

				return null;
			}
		}


		/// <summary>
		/// Setup needs at least one argument, because reviewPoint[0] is read first. For the inputs
		/// 2, 5, 3, the list becomes 2, 5, 3 and ReviewPoint becomes 5.
		/// </summary>
		public void Setup(params int[] reviewPoint)
		{
			ReviewPoint = reviewPoint[0];
			if (ReviewPointList == null)
			{
				 ReviewPointList = new List<int>();
			}
			ReviewPointList.Clear();
			for (int iter = 0; iter < reviewPoint.Length; iter++)
			{
				ReviewPointList.Add(reviewPoint[iter]);
				if (ReviewPoint < reviewPoint[iter])
				{
					ReviewPoint = reviewPoint[iter];
				}
			}
		}
	}



}
