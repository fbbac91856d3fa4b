using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Co
{
	/// <summary>
	/// Takes a rect from where it stands when created to its target over the duration.
	/// </summary>
	public abstract class UIAnim
	{
		protected readonly RectTransform mRectTr;
		private readonly float mDuration;

		protected UIAnim(float pDuration, RectTransform pRectTr)
		{
			mDuration = pDuration;
			mRectTr = pRectTr;
		}

		/// <summary>
		/// Places the rect pTime seconds into the animation; true once it stands at its target.
		/// </summary>
		public bool Step(float pTime)
		{
			float xProgress = Math.Min(1f, pTime / mDuration);
			Apply(xProgress);
			return xProgress >= 1f;
		}

		protected abstract void Apply(float pProgress);
	}

	public class UIAnim_GoToPosition : UIAnim
	{
		private readonly Vector3 mFrom;
		private readonly Vector3 mTo;

		public UIAnim_GoToPosition(float pDuration, RectTransform pRectTr, Vector3 pTarget) : base(pDuration, pRectTr)
		{
			mFrom = pRectTr.anchoredPosition3D;
			mTo = pTarget;
		}

		protected override void Apply(float pProgress)
		{
			mRectTr.anchoredPosition3D = Vector3.Lerp(mFrom, mTo, pProgress);
		}
	}

	public class UIAnim_ChangeSize : UIAnim
	{
		private readonly Vector2 mFrom;
		private readonly Vector2 mTo;

		public UIAnim_ChangeSize(float pDuration, RectTransform pRectTr, Vector2 pSize) : base(pDuration, pRectTr)
		{
			mFrom = pRectTr.sizeDelta;
			mTo = pSize;
		}

		protected override void Apply(float pProgress)
		{
			mRectTr.sizeDelta = Vector2.Lerp(mFrom, mTo, pProgress);
		}
	}

	public class UIAnim_Group
	{
		private readonly List<UIAnim> mAnimations = new List<UIAnim>();
		private readonly bool mSendCallback;

		public UIAnim_Group(bool mSendCallback)
		{
			this.mSendCallback = mSendCallback;
		}

		public void AddAnimation(UIAnim pAnimation)
		{
			mAnimations.Add(pAnimation);
		}

		/// <summary>
		/// Runs every animation together, a step a frame on Time.deltaTime, until all reach their targets.
		/// </summary>
		public IEnumerator DoAnimation()
		{
			float xTime = 0;
			while (true)
			{
				xTime += Time.deltaTime;
				bool xDone = true;
				foreach (var xAnimation in mAnimations)
					xDone &= xAnimation.Step(xTime);
				if (xDone)
					yield break;
				yield return null;
			}
		}
	}
}
