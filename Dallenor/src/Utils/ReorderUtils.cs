/*
 * Helpers for user-reorderable lists whose elements carry order, visibility and first/last flags:
 * they compute one-step moves as index pairs, swap items or just their flags, move an item to the
 * front when shown or to the end when hidden and renumber orders, and recompute the first/last
 * flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;
using Dallenor.Models;

namespace Dallenor.Utils
{
	/// <summary>
	/// Index pair for a one-step move; From is the item's current index.
	/// </summary>
	public class ReorderUtilsMoveResult
	{
		public int From { get; }
		public int To { get; }

		public ReorderUtilsMoveResult(int from, int to)
		{
			From = from;
			To = to;
		}
	}

	static class ReorderUtils
	{
		/// <summary>
		/// Only the list's first element is marked first; an element is marked last when it is
		/// visible and the next is hidden, and the final element is always marked last. E.g.
		/// visibility [on,on,off,off] marks items 1 and 3 last.
		/// </summary>
		public static void SetupUIFlags<T>(List<T> list) where T:UIReorderElement
		{
			bool first = true;

			UIReorderElement prev = null;
			foreach (T element in list)
			{
				UIReorderElement el = element;
				el.UIIsLastItem = false;

				if (first)
				{
					el.UIIsFirstItem = true;
					first = false;
				}
				else {
					el.UIIsFirstItem = false;
				}

				if (prev != null)
				{
					prev.UIIsLastItem = prev.UIIsVisible && !el.UIIsVisible;
				}
				prev = el;
			}

			if (list.Count > 0)
			{
				T element = list[list.Count - 1];
				element.UIIsLastItem = true;
			}
		}
        
		public static List<T> GetOnlyVisible<T>(List<T> list) where T : UIReorderElement
		{
			List<T> result = new List<T>();
			foreach (T element in list)
			{
				if (element.UIIsVisible)
				{
					result.Add(element);
				}
			}
			return result;
		}

		public static int FindPosition<T>(T item, List<T> list) where T:UIReorderElement
		{
			if (item == null)
			{
				return -1;
			}

			for (int i = 0; i < list.Count; ++i)
			{
				// Matches by Equals, whereas the move calculations below match by reference.
				if (item.Equals(list[i]))
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Works like SetVisibility on a list of views; each view must also be a UIReorderElement
		/// or the cast throws.
		/// </summary>
		public static void SetVisibilityViews(int pos, bool visible, IList<View> list) 
		{
			UIReorderElement el = (UIReorderElement)list[pos];
			list.RemoveAt(pos);
            if (visible)
			{
                el.UIIsVisible = true;
				list.Insert(0, (View)el);
			}
			else {
                el.UIIsVisible = false;
				list.Add((View)el);
			}

			for (int i = 0; i < list.Count; ++i)
			{
				View element = list[i];
				((UIReorderElement)element).UIOrder = i; 
			}
		}

		/// <summary>
		/// Shown items go to the front and hidden ones to the end, then UIOrder becomes each index;
		/// e.g. showing C in [A,B,C] gives [C,A,B] with orders 0,1,2.
		/// </summary>
		public static void SetVisibility<T>(int pos, bool visible, IList<T> list) where T:UIReorderElement
		{
			T el = list[pos];
			list.RemoveAt(pos);
			if (visible)
			{
				el.UIIsVisible = true;
				list.Insert(0, el);
			}
			else {
				el.UIIsVisible = false;
				list.Add(el);
			}

			for (int i = 0; i < list.Count; ++i)
			{
				T element = list[i];
				element.UIOrder = i;
			}
		}

		/// <summary>
		/// Exchanges only the order, first, last and visibility values of the two items; the items
		/// stay where they are.
		/// </summary>
		public static void SwapUiProperties<T>(int from, int to, IList<T> list) where T:UIReorderElement
		{
			T element = list[from];
			int temp;
			temp = element.UIOrder;
			element.UIOrder = list[to].UIOrder;
			list[to].UIOrder = temp;

			element = list[from];

			bool tempFlag;
			tempFlag = element.UIIsFirstItem;
			element.UIIsFirstItem = list[to].UIIsFirstItem;
			list[to].UIIsFirstItem = tempFlag;

			element = list[from];

			tempFlag = element.UIIsLastItem;
			element.UIIsLastItem = list[to].UIIsLastItem;
			list[to].UIIsLastItem = tempFlag;

			element = list[from];

			tempFlag = element.UIIsVisible;
			element.UIIsVisible = list[to].UIIsVisible;
			list[to].UIIsVisible = tempFlag;

			return;
		}

		/// <summary>
		/// Swaps the two items themselves and leaves their properties untouched.
		/// </summary>
		public static void Move<T>(int from, int to, IList<T> list)
		{
			T element = list[from];
			list[from] = list[to];
			list[to] = element;
		}

		public static ReorderUtilsMoveResult CalcMoveItemOrderUp<T>(T item, List<T> list) where T:UIReorderElement
		{
			if (item == null)
			{
				return null;
			}

			for (int i = 0; i < list.Count; ++i)
			{
				if ((object)list[i] == (object)item)
				{
					// The top item, or one not in the list, yields null; an item at index 2 yields
					// From 2, To 1.
					if (i > 0)
					{
						return new ReorderUtilsMoveResult(i, i - 1);
					}
					else {
						return null;
					}
				}
			}
			return null;
		}

		public static ReorderUtilsMoveResult CalcMoveItemOrderDown<T>(T item, List<T> list) where T:UIReorderElement
		{
			if (item == null)
			{
				return null;
			}

			for (int i = 0; i < list.Count; ++i)
			{
				if ((object)list[i] == (object)item)
				{
					if (i < list.Count - 1)
					{
						return new ReorderUtilsMoveResult(i, i + 1);
					}
					else {
						return null;
					}
				}
			}
			return null;
		}


		/// <summary>
		/// Lists match when they hold the same Ids in the same order; a null list never matches.
		/// </summary>
		public static bool CheckIfSameUIReorderElements(IList list1, IList list2)
		{
			if (list1 == null || list2 == null)
			{
				return false;
			}

			if (list1.Count != list2.Count)
			{
				return false;
			}

            for (int i = 0; i < list1.Count; ++i)
			{
				UIReorderElement el = (UIReorderElement)list1[i];
				UIReorderElement configEl = (UIReorderElement)list2[i];
				if (el.Id != configEl.Id)
				{
					return false;
				}
			}

			return true;
		}

	}
}
