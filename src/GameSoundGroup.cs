using System;
using UnityEngine;

public class GameSoundGroup
{
    /// <summary>
    /// Two players per group, so at most two instances of this sound can hold pool objects at once.
    /// Play uses the first idle one.
    /// </summary>
    private GameSound[] Sounds;

    private string FileName = string.Empty;

    /// <summary>
    /// ExtraPlayCutoff and ExtraPlayMaxCount widen the throttle window. While NumberSinceLastPlay
    /// is below the max, each missing count adds ExtraPlayCutoff milliseconds to NextPlayCutoff.
    /// </summary>
    private int ExtraPlayCutoff;

    private int ExtraPlayMaxCount;

    /// <summary>
    /// Counts requests rejected by CheckLastPlay since the last accepted play. SetLastPlay lowers
    /// it.
    /// </summary>
    private int NumberSinceLastPlay;

    private DateTime LastStartedPlay = System.DateTime.Now;

    private int NextPlayCutoff = 100;
    public string RelatedText = string.Empty;
    public string PartialFilename = string.Empty;
    public bool HasStartedLoadingClip = false;
    public AudioClip Clip;
    public GameSoundGroup(string FileName)
    {
        this.FileName = FileName;
        Sounds = new GameSound[2];
        for (var i = 0; i < Sounds.Length; i++)
        {
            Sounds[i] = new GameSound(this.FileName, this);
        }
    }
    /// <summary>
    /// Returns true when enough time has passed since LastStartedPlay, and each rejection
    /// increments NumberSinceLastPlay. Both windows add a random jitter drawn with bounds -40 and
    /// 40.
    /// </summary>
    private bool CheckLastPlay()
    {
        var TotalMillisecondsElapsed = Convert.ToInt32((DateTime.Now - LastStartedPlay).TotalMilliseconds);
        // Example: NextPlayCutoff 100, ExtraPlayCutoff 50, ExtraPlayMaxCount 3 and
        // NumberSinceLastPlay 1 give a window of 100 + (3 - 1) * 50 = 200 ms plus jitter. When
        // this extended check does not hold, the plain NextPlayCutoff window below decides.
        if (ExtraPlayCutoff > 0 && ExtraPlayMaxCount > NumberSinceLastPlay &&
            (TotalMillisecondsElapsed < (NextPlayCutoff + ((ExtraPlayMaxCount - NumberSinceLastPlay) * ExtraPlayCutoff) + Configuration.PermanentRandom.Next(-40, 40))))
        {
            NumberSinceLastPlay++;
            return false;
        }
        else if (TotalMillisecondsElapsed < (NextPlayCutoff + Configuration.PermanentRandom.Next(-40, 40)))
        {
            NumberSinceLastPlay++;
            return false;
        }
        return true;
    }
    private void SetLastPlay()
    {
        LastStartedPlay = System.DateTime.Now;
        if (ExtraPlayMaxCount > 0)
        {
            // Example: five rejections with ExtraPlayMaxCount 3 leave 2. The clamp below keeps the
            // count at zero or above.
            NumberSinceLastPlay = NumberSinceLastPlay - ExtraPlayMaxCount;
        }
        else
        {
            NumberSinceLastPlay = 0;
        }
        if (NumberSinceLastPlay < 0)
        {
            NumberSinceLastPlay = 0;
        }
    }

    /// <summary>
    /// After the throttle passes, the first GameSound without a SoundPlayer plays at the effective
    /// sound volume. If both are busy, nothing plays and the timing is not reset.
    /// </summary>
    public void Play()
    {
        if (!CheckLastPlay())
        {
            return;
        }

        foreach (var sound in Sounds)
        {
            if (sound.SoundPlayer == null)
            {
                sound.VolumeToUse = Game.Instance.GameSettings.EffectiveSoundVolume;
                sound.Play();
                // Runs even when sound.Play got no pool object, so a failed attempt still restarts
                // the throttle window.
                SetLastPlay();
                break;
            }
        }
    }
    public void Play(float Volume)
    {
        if (!CheckLastPlay())
        {
            return;
        }

        foreach (var sound in Sounds)
        {
            if (sound.SoundPlayer == null)
            {
                // The argument scales the setting, e.g. 0.8 * 0.5 = 0.4.
                sound.VolumeToUse = Game.Instance.GameSettings.EffectiveSoundVolume * Volume;
                sound.Play();
                SetLastPlay();
                break;
            }
        }
    }
}

public class GameSound
{
    public GameSoundObject SoundPlayer;
    public float VolumeToUse;
    public GameSoundGroup Group;
    private string FileName = string.Empty;
    private string FullInternalFileName = string.Empty;
    public bool FileExists = true;
    public GameSound(string FileName, GameSoundGroup Group)
    {
        this.FileName = FileName;
        // This path under Resources is what GameSoundObject.Play passes to Resources.Load.
        FullInternalFileName = "Sounds/" + this.FileName;
        this.Group = Group;
    }

    public void Play()
    {
        if (!FileExists)
        {
            return;
        }
        if (SoundPlayer != null)
        {
            return;
        }
        // Sets SoundPlayer to a pool object, or leaves it null when no slot is free or this
        // frame's single attempt is already used.
        GameSoundObject.LoadSoundObjectFromPool(this);
        if (SoundPlayer == null)
        {
            return;
        }
        if (SoundPlayer != null)
        {
            SoundPlayer.Play(FullInternalFileName, VolumeToUse, Group);
        }
    }


}

public class GameSoundObject
{

    public bool ShouldBePlaying;
    public static bool HasHadPThreadError = false;
    /// <summary>
    /// A fixed pool of 15 shared by all sounds. Initialize must fill it before
    /// LoadSoundObjectFromPool runs, because that loop reads each entry without a null check.
    /// </summary>
    private static GameSoundObject[] SoundObjectPool = new GameSoundObject[15];
    private GameSound currentSound;
    private float volumeToUse;
    public static int AttemptedSoundsThisFrame = 0;
    public static int AttemptedSoundsLastFrame = 0;
    public bool HasStartedPlaying = false;
    public DateTime ClipFinishedTime = DateTime.Now;

    public static void LoadSoundObjectFromPool(GameSound GS)
    {
        GS.SoundPlayer = null;
        AttemptedSoundsThisFrame++;
        // Only the first request each frame can get a pool object. CheckSoundPoolPerFrame resets
        // this counter.
        if (AttemptedSoundsThisFrame > 1)
        {
            return;
        }

        GameSoundObject FreeObject = null;
        for (int i = 0; i < SoundObjectPool.Length; i++)
        {
            FreeObject = SoundObjectPool[i];
            // A slot is free only when unbound and not flagged as playing. The binding is two-way
            // so Destroy can clear both sides.
            if (FreeObject.currentSound == null && !FreeObject.ShouldBePlaying)
            {
                FreeObject.currentSound = GS;
                FreeObject.currentSound.SoundPlayer = FreeObject;
                break;
            }
        }
    }

    public static void Initialize()
    {
        for (int i = 0; i < SoundObjectPool.Length; i++)
        {
            SoundObjectPool[i] = new GameSoundObject();
        }
    }

    /// <summary>
    /// Rolls the attempt counters and frees at most one finished object per call. Several finished
    /// clips are therefore released one per call.
    /// </summary>
    public static void CheckSoundPoolPerFrame()
    {
        AttemptedSoundsLastFrame = AttemptedSoundsThisFrame;
        AttemptedSoundsThisFrame = 0;
        GameSoundObject curObj = null;
        int FreeCount = 0;
        for (int i = 0; i < SoundObjectPool.Length; i++)
        {
            curObj = SoundObjectPool[i];
            if (curObj == null)
            {
                continue;
            }
            //Check if any sounds are finished and free them up
            if (curObj.currentSound != null || curObj.ShouldBePlaying)
            {
                if (curObj.HasStartedPlaying && FreeCount == 0 &&
                    DateTime.Now >= curObj.ClipFinishedTime)
                {
                    FreeCount++;
                    curObj.Destroy();
                }
            }
        }
    }

    public void Play(string FullInternalFileName, float VolumeToUse, GameSoundGroup Group)
    {
        if (ShouldBePlaying || FullInternalFileName == string.Empty)
        {
            return;
        }
        // Skips playback while 12 or more requests are in inProgressWWWs or once
        // HasHadPThreadError is set.
        if (Game.Instance.inProgressWWWs.Count >= 12 || HasHadPThreadError)
        {
            return;
        }
        if (Game.Instance.audioSource == null)
        {
            return;
        }
        ShouldBePlaying = true;
        volumeToUse = VolumeToUse;

        // The clip is cached on the group, so the first play loads it synchronously from Resources
        // and later plays reuse it. If HasStartedLoadingClip is set while Clip is null, nothing
        // plays.
        if (Group.Clip == null)
        {
            if (!Group.HasStartedLoadingClip)
            {
                Group.Clip = Resources.Load(FullInternalFileName, typeof(AudioClip)) as AudioClip;
                PlayClipInner(Group);
            }
        }
        else
        {
            PlayClipInner(Group);
        }
    }

    private void PlayClipInner(GameSoundGroup Group)
    {
        if (Group.Clip != null)
        {
            HasStartedPlaying = true;
            Game.Instance.audioSource.PlayOneShot(Group.Clip, volumeToUse);
            // Release time is the clip length plus 400 ms. For example, a 1.5 s clip becomes
            // freeable 1.9 s after starting, at the next per-frame check.
            ClipFinishedTime = DateTime.Now.AddSeconds(Group.Clip.length).AddMilliseconds(400);
        }
    }

    /// <summary>
    /// Unbinds the object and its sound and clears both flags. currentSound must be set, since it
    /// is dereferenced here.
    /// </summary>
    public void Destroy()
    {
        ShouldBePlaying = false;
        currentSound.SoundPlayer = null;
        HasStartedPlaying = false;
        currentSound = null;
    }
}
