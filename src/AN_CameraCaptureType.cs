/*
 * Two integer-valued capture sizes, a thumbnail and a full-size photo.
 */
using UnityEngine;

public enum AN_CameraCaptureType : int {
	Thumbnail = 0,
	FullSizePhoto = 1
}
