using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using GameScene.Object;

namespace GameScene.Utility
{
	/// <summary>
	/// Helpers for piece lists and piece moves. Board positions are local positions in cells; the
	/// optional z puts a moving piece in front (-2) or leaves it on the board plane (0).
	/// </summary>
	public static class Util
	{
		/// <summary>
		/// Joins a row and a column of matching pieces and adds the piece itself, each piece once,
		/// so three or more in the result means a match. A null bonus is left out.
		/// </summary>
		public static List<Piece> ListPlus(List<Piece> first, List<Piece> second, Piece bonus)
		{
			List<Piece> ret = new List<Piece>(first);
			foreach (Piece p in second)
			{
				if (!ret.Contains(p)) ret.Add(p);
			}
			if (bonus != null && !ret.Contains(bonus)) ret.Add(bonus);
			return ret;
		}

		//等速で移動
		public static void MoveTo(GameObject obj, Vector3 pos, float time, float z = 0f)
		{
			obj.transform.DOLocalMove(new Vector3(pos.x, pos.y, z), time).SetEase(Ease.Linear);
		}

		/// <summary>
		/// A piece's flight ends as its animation's event 99 does: the piece is told it has arrived
		/// (AnimCallFunc(99)), which is when a flying item credits its receiver.
		/// </summary>
		public static void MoveTo(this Piece piece, Vector3 pos, float time, float z = 0f)
		{
			piece.transform.DOLocalMove(new Vector3(pos.x, pos.y, z), time).SetEase(Ease.Linear).OnComplete(() => Arrive(piece));
		}

		/// <summary>
		/// The legacy Animation would keep writing the position while it plays, so it is stopped
		/// before the move.
		/// </summary>
		public static void MoveTo(GameObject obj, Animation anim, Vector3 pos, float time)
		{
			if (anim != null) anim.Stop();
			MoveTo(obj, pos, time);
		}

		//加減速つきで移動
		public static void MoveToEase(Piece piece, Vector3 pos, float time, float z = 0f)
		{
			piece.transform.DOLocalMove(new Vector3(pos.x, pos.y, z), time).SetEase(Ease.InOutCubic).OnComplete(() => Arrive(piece));
		}

		static void Arrive(Piece piece)
		{
			if (piece && piece.theOne != null) piece.theOne.AnimCallFunc(99);
		}
	}
}
