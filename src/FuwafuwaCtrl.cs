/*
 * Makes an object bob up and down forever with DOTween, squashing before each rise and stretching
 * while rising. Do records the current height and scale as the resting pose and builds two looping
 * sequences. Stop kills both and snaps the transform back to that recorded pose, so Do must have
 * run first.
 */
using UnityEngine;
using DG.Tweening;

public class FuwafuwaCtrl : MonoBehaviour
{
	[SerializeField] private float _upDelayTime;
	[SerializeField] private float _upDuration;
	[SerializeField] private float _downDuration;
	[SerializeField] private float _moveDistance;
	[SerializeField] private Ease _moveUpEase, _moveDownEase, _crushedEase, _scaleUpEase, _scaleDownEase;
	[SerializeField] Vector3 _preJumpScale, _jumpScale;

	Sequence _moveSeq, _scaleSeq;
	Vector3 _defaultScale;
	float _defaultY;

	public void Do()
	{
		_defaultY = transform.position.y;
		_defaultScale = transform.localScale;
		SetMove();
	}

	public void Stop()
	{
		// Killing with false leaves the tweens where they are rather than completing them, which
		// is why the pose is restored by hand below.
		_moveSeq.Kill(false);
		_scaleSeq.Kill(false);

		var cPos = transform.position;
		transform.localScale = _defaultScale;
		transform.rotation = Quaternion.identity;
		cPos.y = _defaultY;
		transform.position = cPos;
	}

	void SetMove()
	{
		//アニメーションセットアップ
		_moveSeq = DOTween.Sequence();
		// The squash step in the scale sequence lasts _upDelayTime, the same as this delay, so
		// both loops stay in step at _upDelayTime + _upDuration + _downDuration each.
		_moveSeq.Append(transform.DOMoveY(_defaultY + _moveDistance, _upDuration).SetEase(_moveUpEase)
			.SetDelay(_upDelayTime));
		_moveSeq.Append(transform.DOMoveY(_defaultY, _downDuration).SetEase(_moveDownEase));
		_moveSeq.SetLoops(-1);

		_scaleSeq = DOTween.Sequence();
		_scaleSeq.Append(transform.DOScale(_preJumpScale, _upDelayTime).SetEase(_crushedEase));
		_scaleSeq.Append(transform.DOScale(_jumpScale, _upDuration).SetEase(_scaleUpEase));
		_scaleSeq.Append(transform.DOScale(new Vector3(1, 1), _downDuration).SetEase(_scaleDownEase));
		_scaleSeq.SetLoops(-1);
	}

}
