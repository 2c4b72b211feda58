/*
 * Unity component exposing a NoticeInfo field for assignment.
 */
using UnityEngine;

public class InfoWindowElement : MonoBehaviour {

	public NoticeInfo notice;
}
