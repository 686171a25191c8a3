using UnityEngine;

public class CarSfxController : MonoBehaviour {
  private enum SfxIndex : int
  {
    NormalCurve = 0,
    SlowCurve01 = 1,
    SlowCurve02 = 2,
    FastCurve = 3,
    WaveCurve = 4,
    Landing = 5
  }

  [SerializeField]
  private AudioSource sfxSource;
  [SerializeField]
  private AudioClip[] sfxClips;

  /// <summary>
  /// Each call adds a new AudioSource that replaces the serialized one and subscribes one more
  /// handler.
  /// </summary>
  public void Init(MoveOnTrack moveControl, AudioClip[] _sfxClips, float volume)
  {
    sfxSource = gameObject.AddComponent<AudioSource> ();
    sfxSource.volume = volume;
    sfxSource.loop = false;
    sfxClips = _sfxClips;
    moveControl.onEnterTrackPoint += HandleOnEnterCheckPoint;
  }

  private void HandleOnEnterCheckPoint(int carIdx, LaneEventData eventData)
  {
    // Only Corner, Wave and Landing play a sound, using clips 0, 4 and 5, so sfxClips needs at
    // least six entries.
    switch (eventData.type) {
    case LaneEventType.Straight:
      break;
    case LaneEventType.Corner:
      PlayCarSFX(0);
      break;
    case LaneEventType.Uphill:
      break;
    case LaneEventType.Downhill:
      break;
    case LaneEventType.EndHill:
      break;
    case LaneEventType.Wave:
      PlayCarSFX(4);
      break;
    case LaneEventType.Jump:
      break;
    case LaneEventType.Landing:
      PlayCarSFX(5);
      break;
    case LaneEventType.OffTrack:
      break;
    case LaneEventType.LapEnd:
      break;
    case LaneEventType.Goal:
      break;
    }
  }

  private void PlayCarSFX (int idx)
  {
  // A single source is used, so a new event cuts off the previous sound.
  sfxSource.clip = sfxClips [idx];
  sfxSource.Play ();
  }
}
