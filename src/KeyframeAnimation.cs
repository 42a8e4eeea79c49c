/*
 * Parses a line-based animation script into keyframes, expands them into one frame per step by
 * linear interpolation, and steps through those frames over real time. The constructor does all
 * parsing and expansion: keyframes named in the script go into KeyFrameDictionary, then
 * FullFramesList is filled from index 0 to the highest keyframe, with gaps blended between the
 * keyframes on either side by GetAdjustedValue. FixedTimingUpdate then moves CurrentFrame through
 * FullFramesList, either as a loop or back and forth, and Reset rewinds that playback state. Parse
 * errors are appended to GameDisplay.Instance.DebugText and the line that caused them is skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class KeyframeAnimation
{
    /// <summary>
    /// Set by a "GoToStartAtEnd" line; playback then wraps from the last frame to frame 0,
    /// otherwise it reverses direction at each end.
    /// </summary>
    public bool GoToStartAtEnd;

    /// <summary>
    /// Keyframes written in the script, keyed by frame index; several lines with the same index add
    /// their properties to one shared frame object.
    /// </summary>
    public Dictionary<int, KeyframeAnimationFrame> KeyFrameDictionary = new Dictionary<int, KeyframeAnimationFrame>();

    /// <summary>
    /// One entry per frame from 0 to the highest keyframe index: keyframes by reference, the rest
    /// as interpolated new frames. Stays null when no keyframe index above 0 was parsed, which
    /// makes FixedTimingUpdate do nothing.
    /// </summary>
    public KeyframeAnimationFrame[] FullFramesList;

    // Animation settings
    public int TimeInMSBetweenFrames = 60;

    // Current status
    public int CurrentFrame;
    /// <summary>
    /// Direction of back-and-forth playback; only changes when GoToStartAtEnd is false.
    /// </summary>
    public bool IsFrameCountingUp = true;
    public DateTime TimeOfLastFrameChange = DateTime.Now;


    /// <summary>
    /// Expects lines such as "FrameMS:50", "GoToStartAtEnd" or
    /// "&lt;frame&gt;:&lt;property&gt;:&lt;value&gt;", for example "4:Alpha:0.5". When
    /// NameToShowWithErrors is not empty it is wrapped in parentheses and put before every error
    /// message.
    /// </summary>
    public KeyframeAnimation(string CommandsToParse, string NameToShowWithErrors)
    {
        // Standardizes formatting incase it was hand typed with tabs or whatever
        CommandsToParse = CommandsToParse.Replace(" ", System.String.Empty);
        // Only spaces are stripped above. Converting CR to LF and then collapsing pairs turns
        // "\r\n" into one break, but the single replace pass can leave empty lines (three breaks
        // in a row become two), which the loop skips.
        CommandsToParse = CommandsToParse.Replace("\r", "\n");
        CommandsToParse = CommandsToParse.Replace("\n\n", "\n");

        // On top of that the first or last line could be empty so we will check more
        string[] Commands = CommandsToParse.Split(new char[] { '\n' });

        if (NameToShowWithErrors.Length > 0)
        {
            NameToShowWithErrors = "(" + NameToShowWithErrors + ") ";
        }

        KeyframeAnimationFrame CurrentKeyframe = null;
        string[] Parts;
        int FrameIndex = 0;
        string FirstPart = System.String.Empty;
        string SecondPart = System.String.Empty;
        string ThirdPart = System.String.Empty;

        int MaxFrameIndex = 0;
        bool HasRotation = false;
        bool HasScaling = false;
        bool HasMovement = false;

        foreach (string Command in Commands)
        {
            if (Command.Length == 0)
                continue;

            // Split always returns at least one element, so Parts[0] exists even for a line with
            // no colon.
            Parts = Command.Split(new char[] { ':' });
            FirstPart = Parts[0];

            if (FirstPart == "FrameMS")
            {
                try
                {
                    // A missing or non-numeric value throws before the assignment, so the previous
                    // interval, 60 ms by default, stays in place.
                    TimeInMSBetweenFrames = Convert.ToInt32(Parts[1]);
                }
                catch
                {
                    GameDisplay.Instance.DebugText += System.Environment.NewLine + NameToShowWithErrors + "Invalid FrameMS '" + (Parts.Length > 1 ? Parts[1] : string.Empty) + "'";
                }
                continue;
            }
            if (FirstPart == "GoToStartAtEnd")
            {
                GoToStartAtEnd = true;
                continue;
            }

            try
            {
                // Any other first part must be a frame index; a non-numeric one is reported as an
                // invalid command and the line is ignored.
                FrameIndex = Convert.ToInt32(FirstPart);
            }
            catch
            {
                GameDisplay.Instance.DebugText += System.Environment.NewLine + NameToShowWithErrors + "Invalid Overall Command '" + FirstPart + "'";
                continue;
            }

            // The keyframe is created before its property is parsed, so a line with a valid index
            // but a bad property still leaves a keyframe with default values at that index.
            if (KeyFrameDictionary.ContainsKey(FrameIndex))
            {
                CurrentKeyframe = KeyFrameDictionary[FrameIndex];
            }
            else
            {
                CurrentKeyframe = new KeyframeAnimationFrame(FrameIndex);
                KeyFrameDictionary[FrameIndex] = CurrentKeyframe;
            }

            // Only indices above 0 raise the maximum; negative indices are stored in the
            // dictionary but never reach FullFramesList.
            if (FrameIndex > MaxFrameIndex)
            {
                MaxFrameIndex = FrameIndex;
            }

            try
            {
                // A line with fewer than three parts throws here and is reported. This includes
                // FlipX and FlipY, which need a third part even though its value is ignored.
                // Unknown property names fall through every branch and are skipped without a
                // message.
                SecondPart = Parts[1];
                ThirdPart = Parts[2];

                if (SecondPart == "Alpha")
                {
                    CurrentKeyframe.Alpha = FInt.CreateFromDoubleNonSim(double.Parse(ThirdPart, System.Globalization.CultureInfo.InvariantCulture));
                }
                else if (SecondPart == "Rotation")
                {
                    // Rotation and offsets are parsed as whole numbers, while alpha and scale
                    // accept decimals in invariant culture, with a dot as the separator.
                    CurrentKeyframe.RotationDegrees = Convert.ToInt32(ThirdPart);
                    HasRotation = true;
                }
                else if (SecondPart == "ScaleX")
                {
                    CurrentKeyframe.ScaleX = FInt.CreateFromDoubleNonSim(double.Parse(ThirdPart, System.Globalization.CultureInfo.InvariantCulture));
                    HasScaling = true;
                }
                else if (SecondPart == "ScaleY")
                {
                    CurrentKeyframe.ScaleY = FInt.CreateFromDoubleNonSim(double.Parse(ThirdPart, System.Globalization.CultureInfo.InvariantCulture));
                    HasScaling = true;
                }
                else if (SecondPart == "ScaleAnchor")
                {
                    // Enum.Parse here is case-sensitive and throws on an unknown name, which lands
                    // in the catch below.
                    CurrentKeyframe.ScaleAnchor = (AnchorLocation)Enum.Parse(typeof(AnchorLocation), ThirdPart);
                }
                else if (SecondPart == "RotateAnchor")
                {
                    CurrentKeyframe.RotateAnchor = (AnchorLocation)Enum.Parse(typeof(AnchorLocation), ThirdPart);
                }
                else if (SecondPart == "XOffset")
                {
                    CurrentKeyframe.XOffset = Convert.ToInt32(ThirdPart);
                    HasMovement = true;
                }
                else if (SecondPart == "YOffset")
                {
                    CurrentKeyframe.YOffset = Convert.ToInt32(ThirdPart);
                    HasMovement = true;
                }
                else if (SecondPart == "FlipX")
                {
                    CurrentKeyframe.FlipX = true;
                }
                else if (SecondPart == "FlipY")
                {
                    CurrentKeyframe.FlipY = true;
                }
            }
            catch
            {
                GameDisplay.Instance.DebugText += System.Environment.NewLine + NameToShowWithErrors + "Invalid Value '" + ThirdPart + "' for property '" + SecondPart + "'";
                continue;
            }
        }

        // With only frame 0, or nothing at all, parsed there is nothing to play, so FullFramesList
        // stays null.
        if (MaxFrameIndex <= 0)
        {
            // Not even one animated frame
            return;
        }

        // Turns the highest index into an array length: keyframes at 0 and 10 give 11 frames.
        MaxFrameIndex += 1;

        // Fill in gaps
        FullFramesList = new KeyframeAnimationFrame[MaxFrameIndex];

        // FindNextKeyframe reads FullFramesList.Length, so it can only run from here on, after the
        // array is allocated.
        if (KeyFrameDictionary.ContainsKey(0))
        {
            FullFramesList[0] = KeyFrameDictionary[0];
        }
        else
        {
            // Without a frame 0 keyframe, a default frame gives interpolation a starting point; it
            // borrows the first keyframe's anchors so the anchor does not change at the first
            // keyframe.
            FullFramesList[0] = new KeyframeAnimationFrame(0);

            KeyframeAnimationFrame FirstKeyframe = FindNextKeyframe(1);
            if (FirstKeyframe != null)
            {
                FullFramesList[0].RotateAnchor = FirstKeyframe.RotateAnchor;
                FullFramesList[0].ScaleAnchor = FirstKeyframe.ScaleAnchor;
            }
        }

        // LastKeyframe and NextKeyframe hold the keyframes on either side of the current gap.
        // NextKeyframe is cleared at each keyframe so the following gap looks up its upper
        // keyframe only once. The last slot is always a keyframe, so every gap has one.
        KeyframeAnimationFrame LastKeyframe = FullFramesList[0];
        KeyframeAnimationFrame NextKeyframe = null;
        FInt KeyframeProgress;
        for (int CurrentFrameIndex = 1; CurrentFrameIndex < FullFramesList.Length; CurrentFrameIndex++)
        {
            if (KeyFrameDictionary.ContainsKey(CurrentFrameIndex))
            {
                FullFramesList[CurrentFrameIndex] = KeyFrameDictionary[CurrentFrameIndex];
                LastKeyframe = FullFramesList[CurrentFrameIndex];
                NextKeyframe = null;
                continue;
            }

            if (NextKeyframe == null)
            {
                NextKeyframe = FindNextKeyframe(CurrentFrameIndex + 1);
            }

            CurrentKeyframe = new KeyframeAnimationFrame(CurrentFrameIndex);
            FullFramesList[CurrentFrameIndex] = CurrentKeyframe;

            // If there is no next keyframe, just duplicate last one.
            if (NextKeyframe == null || NextKeyframe.FrameIndex <= LastKeyframe.FrameIndex)
            {
                KeyframeProgress = Mat.Zero;
            }
            else
            {
                // Fraction of the way through the gap. Between keyframes at 0 and 4, frame 1 gives
                // 1/4, so alpha going from 1 to 0 becomes 0.75.
                KeyframeProgress = (FInt)(CurrentFrameIndex - LastKeyframe.FrameIndex) / (FInt)(NextKeyframe.FrameIndex - LastKeyframe.FrameIndex);
            }

            CurrentKeyframe.Alpha = NextKeyframe == null ? LastKeyframe.Alpha : GetAdjustedValue(LastKeyframe.Alpha, NextKeyframe.Alpha, KeyframeProgress);
            CurrentKeyframe.RotationDegrees = NextKeyframe == null ? LastKeyframe.RotationDegrees : GetAdjustedValue(LastKeyframe.RotationDegrees, NextKeyframe.RotationDegrees, KeyframeProgress);
            // Anchors are not blended: gap frames take the upcoming keyframe's anchors, while the
            // flips below stay with the previous keyframe until the next one.
            CurrentKeyframe.RotateAnchor = NextKeyframe == null ? LastKeyframe.RotateAnchor : NextKeyframe.RotateAnchor;
            CurrentKeyframe.ScaleX = NextKeyframe == null ? LastKeyframe.ScaleX : GetAdjustedValue(LastKeyframe.ScaleX, NextKeyframe.ScaleX, KeyframeProgress);
            CurrentKeyframe.ScaleY = NextKeyframe == null ? LastKeyframe.ScaleY : GetAdjustedValue(LastKeyframe.ScaleY, NextKeyframe.ScaleY, KeyframeProgress);
            CurrentKeyframe.ScaleAnchor = NextKeyframe == null ? LastKeyframe.ScaleAnchor : NextKeyframe.ScaleAnchor;
            CurrentKeyframe.XOffset = NextKeyframe == null ? LastKeyframe.XOffset : GetAdjustedValue(LastKeyframe.XOffset, NextKeyframe.XOffset, KeyframeProgress);
            CurrentKeyframe.YOffset = NextKeyframe == null ? LastKeyframe.YOffset : GetAdjustedValue(LastKeyframe.YOffset, NextKeyframe.YOffset, KeyframeProgress);
            CurrentKeyframe.FlipX = LastKeyframe.FlipX;
            CurrentKeyframe.FlipY = LastKeyframe.FlipY;
        }

        // A property used by any keyframe is flagged on every frame in the list, including frame 0
        // and interpolated frames; alpha and flips have no such flag.
        if (HasRotation)
        {
            foreach (KeyframeAnimationFrame Frame in FullFramesList)
            {
                Frame.DoesRotation = true;
            }
        }

        if (HasScaling)
        {
            foreach (KeyframeAnimationFrame Frame in FullFramesList)
            {
                Frame.DoesScaling = true;
            }
        }

        if (HasMovement)
        {
            foreach (KeyframeAnimationFrame Frame in FullFramesList)
            {
                Frame.DoesMovement = true;
            }
        }
    }

    /// <summary>
    /// Computes Last + (Next − Last) × Percentage in FInt arithmetic; for example 10, 20 and 0.3
    /// give 13. Equal raw values return Last unchanged without doing the arithmetic.
    /// </summary>
    private FInt GetAdjustedValue(FInt Last, FInt Next, FInt Percentage)
    {
        if (Next.RawValue == Last.RawValue)
            return Last;

        return Last + ((Next - Last) * Percentage);
    }

    /// <summary>
    /// Returns the first keyframe at or after SearchFromIndex within the bounds of FullFramesList,
    /// or null if there is none.
    /// </summary>
    private KeyframeAnimationFrame FindNextKeyframe(int SearchFromIndex)
    {
        for (; SearchFromIndex < FullFramesList.Length; SearchFromIndex++)
        {
            if (KeyFrameDictionary.ContainsKey(SearchFromIndex))
            {
                return KeyFrameDictionary[SearchFromIndex];
            }
        }

        return null;
    }

    /// <summary>
    /// Restarts the animation from its first frame
    /// </summary>
    public void Reset()
    {
        // Restarting the timer means the first advance after a reset waits a full interval.
        CurrentFrame = 0;
        IsFrameCountingUp = true;
        TimeOfLastFrameChange = DateTime.Now;
    }

    /// <summary>
    /// Advances the animation by one frame once enough time has passed
    /// </summary>
    public void FixedTimingUpdate()
    {
        // Advances at most one frame per call. If several intervals have passed, the extra time is
        // dropped rather than caught up, because the timer restarts from now.
        if (FullFramesList == null || (int)Math.Round((DateTime.Now - TimeOfLastFrameChange).TotalMilliseconds) < TimeInMSBetweenFrames)
            return;

        TimeOfLastFrameChange = DateTime.Now;

        // We do a check above so it actually does animate once every x milliseconds
        if (IsFrameCountingUp)
        {
            CurrentFrame += 1;
            // With length N, counting up past N-1 either wraps to 0 or jumps to N-2 and reverses,
            // so the end frame is not shown twice. FullFramesList has at least two entries
            // whenever it exists, so N-2 is never negative; with N=3 the order is 0,1,2,1,0,1,2.
            if (CurrentFrame >= FullFramesList.Length)
            {
                if (GoToStartAtEnd)
                {
                    CurrentFrame = 0;
                }
                else
                {
                    CurrentFrame = FullFramesList.Length - 2;
                    IsFrameCountingUp = false;
                }
            }
        }
        else
        {
            CurrentFrame -= 1;
            // Mirrors the turn at the top: after frame 0, playback resumes at frame 1 and counts
            // up.
            if (CurrentFrame < 0)
            {
                CurrentFrame = 1;
                IsFrameCountingUp = true;
            }
        }
    }
}
