/*
 * Keeps one Song playing through MediaPlayer and plays named SoundEffectInstance clips, both gated
 * on whether the game owns audio output. Play stores the song and starts it, or raises
 * PromptGameHasControl when the game lacks control. Update polls MediaPlayer.GameHasControl about
 * once per PollDelay second, resumes a paused song or restarts a stopped one, and stops stray
 * playback when no song is set. game_Activated does the same refresh as soon as focus returns.
 * Clips live in one list filled by registerAllSounds, which must run before any lookup by name,
 * and PlaySoundEffect and PlayAsBackground play them only while the saved musicOn setting equals
 * 1.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

/// <summary>
/// Manages a background song, automatically restarting if it ends.
/// Also handles the game/phone taking over control of the audio.
/// On the desktop audio does not stop so we only need a background song.
/// </summary>
namespace NortaTec.Base
{
/// <summary>
/// Update runs only once this component is added to the game's components; until then the song is
/// started only by Play and by the Activated handler.
/// </summary>
public class BackgroundMusicManager : GameComponent
{
    /// <summary>
    /// How often to check for changes in MediaPlayer.GameHasControl
    /// </summary>
    const float PollDelay = 1.0f;

    #region Private fields
    /// <summary>
    /// Seconds accumulated since the last poll; it is reset to zero rather than reduced by
    /// PollDelay, so the part of a frame past one second is dropped.
    /// </summary>
    float gameHasControlTimer;
    /// <summary>
    /// Cached copy of MediaPlayer.GameHasControl, refreshed in the constructor, on activation and
    /// at each poll; Play and Stop rely on it, so it can be up to one poll out of date.
    /// </summary>
    bool gameHasControl;
    /// <summary>
    /// Song the manager wants playing; null means none, and Update then stops any playback while
    /// the game has control.
    /// </summary>
    Song currentSong;
    #endregion

    #region Public fields

    /// <summary>
    /// Whether the game's music is playing
    /// </summary>
    /// 
    public Boolean IsGameMusicPlaying { get; private set; }

    #endregion

    #region Initialization methods

    /// <summary>
    /// Create a new background music manager
    /// </summary>
    /// <param name="game">Game that is requesting background music management</param>
    public BackgroundMusicManager(Game game)
        : base(game)
    {
        // Cache initial state
        gameHasControl = MediaPlayer.GameHasControl;

        // Get notifications about changes to focus
        game.Activated += game_Activated;

        // The clip list is built here because its field declaration has no initializer;
        // registerAllSounds, Stop and the play methods all iterate it.
        sounds = new LinkedList<KeyValuePair<string, SoundEffectInstance>>();
    }

    /// <summary>
    /// Our game just became active
    /// </summary>
    void game_Activated(object sender, EventArgs e)
    {
        // We've just regained focus, update our understanding of the 
        // game's media state
        gameHasControl = MediaPlayer.GameHasControl;

        // If we have control of the music, continue our music state
        if (gameHasControl && currentSong != null &&
            MediaPlayer.State != MediaState.Playing)
        {
            // Restarts from the beginning even if the song was only paused, since this goes
            // through MediaPlayer.Play rather than Resume.
            PlaySongSafe();
        }
    }
    #endregion

    /// <summary>
    /// Play a song
    /// </summary>
    /// <param name="song">Song to play.  This can only be called from the 
    /// main thread.</param>
    public void Play(Song song)
    {
        // Stored before the control check so that, if the game lacks control now, game_Activated
        // or a later poll can start it once control returns.
        this.currentSong = song;

        if (gameHasControl)
        {
            PlaySongSafe();
        }
        else if (PromptGameHasControl != null)
        {
            // Raised only when a handler is subscribed; the song stays queued in currentSong
            // either way.
            PromptGameHasControl(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Stop songs and sounds
    /// </summary>
    public void Stop()
    {
        // Without control nothing is stopped and currentSong stays set, so the song can still
        // start when control comes back.
        if (gameHasControl)
        {
            foreach (KeyValuePair<string, SoundEffectInstance> entry in sounds)
            {
                // Stops every registered clip, looping background clips included;
                // currentBackground keeps its value.
                entry.Value.Stop();
            }
            soundEnabled = 0;
            // Cleared so the poll in Update does not start the song again.
            currentSong = null;
            MediaPlayer.Stop();
        }
    }
    /// <summary>
    /// Update, every PollDelay seconds we'll test and handle changes in 
    /// game focus.
    /// </summary>
    public override void Update(GameTime gameTime)
    {
        // This doesn't belong in update
        gameHasControlTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
        // With PollDelay at 1.0 and frames of about 1/60 s, this branch runs roughly once every 60
        // frames.
        if (gameHasControlTimer >= PollDelay)
        {
            // Reset timer
            gameHasControlTimer = 0.0f;

            // Test for changes in ownership of the music and the current state
            gameHasControl = MediaPlayer.GameHasControl;
            // State is read once before acting, so IsGameMusicPlaying below reflects the state
            // from before any resume or restart done in this poll.
            MediaState state = MediaPlayer.State;
            Song queueSong = MediaPlayer.Queue.ActiveSong;

            if (gameHasControl)
            {
                if (currentSong != null)
                {
                    // MediaState has only Stopped, Playing and Paused, so both non-playing cases
                    // are covered: a paused song resumes where it left off, and a stopped one, for
                    // example after it ended, restarts from the beginning.
                    if (state != MediaState.Playing)
                    {
                        if (state == MediaState.Paused)
                            ResumeSongSafe();
                        if (state == MediaState.Stopped)
                            PlaySongSafe();
                    }
                }
                else
                {
                    // No song is wanted but the player is playing or paused, so it is stopped
                    // while the game owns the output.
                    if (state != MediaState.Stopped)
                    {
                        MediaPlayer.Stop();
                    }
                }
            }
            // Example: a song restarted from Stopped in this poll leaves this false until the next
            // poll, about a second later, reads Playing. Without control it is false.
            IsGameMusicPlaying = (state == MediaState.Playing && gameHasControl);
        }
    }

    /// <summary>
    /// Play the current song safely from the UI thread, as played from the
    /// this thread interfearance with the phone's animations can't occur.
    /// </summary>
    void PlaySongSafe()
    {
        // Play accepts a null song, so this returns without touching MediaPlayer.
        if (currentSong == null) { return; }

        try
        {
            MediaPlayer.Play(currentSong);
        }
        catch (System.InvalidOperationException)
        {
            // Clearing the song keeps game_Activated and later polls from repeating the same
            // failing call.
            currentSong = null;
            // Couldn't start song
            if (PlaybackFailed != null)
            {
                PlaybackFailed(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Resume the current song safely from the UI thread, as played from the
    /// this thread interfearance with the phone's animations can't occur.
    /// </summary>
    void ResumeSongSafe()
    {
        // Reached only from Update, when the state is Paused and currentSong is set.
        try
        {
            MediaPlayer.Resume();
        }
        catch (System.InvalidOperationException)
        {
            // Same recovery as PlaySongSafe: the song is dropped and subscribers are told.
            currentSong = null;
            // Couldn't resume (stop?)
            if (PlaybackFailed != null)
            {
                PlaybackFailed(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Prompt to get game focus back
    /// </summary>
    public event EventHandler<EventArgs> PromptGameHasControl;

    /// <summary>
    /// Prompt that we could not get playback
    /// </summary>
    public event EventHandler<EventArgs> PlaybackFailed;

    /// <summary>
    /// Each entry pairs a lookup key with one reusable instance; lookups scan the whole list with
    /// exact, case-sensitive key matches and act on every match, so registering twice would double
    /// each key.
    /// </summary>
    LinkedList<KeyValuePair<string, SoundEffectInstance>> sounds;
    int soundEnabled = Common.savedGameTEMP.musicOn;
    /// <summary>
    /// Key of the last clip started by PlayAsBackground; the string "null" marks that none has
    /// started yet.
    /// </summary>
    string currentBackground = "null";

    const float backgroundVolume = 0.8f;
    const float soundVolume = 1.0f;
    /// <summary>
    /// Works out to 0.9, so the clip registered with it plays slightly quieter than the other
    /// effects.
    /// </summary>
    const float medalVolume = 1.0f - 0.1f;

    /// <summary>
    /// Loads each clip through the content manager and creates one instance per clip; only the two
    /// clips set to backgroundVolume loop. Until this runs, no key matches and the play and stop
    /// methods do nothing.
    /// </summary>
    public void registerAllSounds()
    {
        SoundEffect sound;
        SoundEffectInstance instance;
        sound = EngineManager.Instance.Content.Load<SoundEffect>("sounds/WMA/lost_lollipop_03");
        instance = sound.CreateInstance();
        // A looped instance keeps playing until stopped, which is why PlayAsBackground stops the
        // previous background by key.
        instance.IsLooped = true;
        instance.Volume = backgroundVolume;
        sounds.AddLast(new KeyValuePair<string, SoundEffectInstance>("lost_lollipop_03", instance));

        sound = EngineManager.Instance.Content.Load<SoundEffect>("sounds/WMA/bez_odbicia");
        instance = sound.CreateInstance();
        instance.Volume = soundVolume;
        sounds.AddLast(new KeyValuePair<string, SoundEffectInstance>("bez_odbicia", instance));

        sound = EngineManager.Instance.Content.Load<SoundEffect>("sounds/WMA/intro_-");
        instance = sound.CreateInstance();
        instance.Volume = soundVolume;
        sounds.AddLast(new KeyValuePair<string, SoundEffectInstance>("intro_-", instance));

        sound = EngineManager.Instance.Content.Load<SoundEffect>("sounds/WMA/counter -");
        instance = sound.CreateInstance();
        instance.Volume = soundVolume;
        sounds.AddLast(new KeyValuePair<string, SoundEffectInstance>("counter -", instance));

        sound = EngineManager.Instance.Content.Load<SoundEffect>("sounds/WMA/duze_odbicie");
        instance = sound.CreateInstance();
        instance.Volume = soundVolume;
        sounds.AddLast(new KeyValuePair<string, SoundEffectInstance>("duze_odbicie", instance));

        sound = EngineManager.Instance.Content.Load<SoundEffect>("sounds/WMA/gravity_change");
        instance = sound.CreateInstance();
        instance.Volume = soundVolume;
        sounds.AddLast(new KeyValuePair<string, SoundEffectInstance>("gravity_change", instance));

        sound = EngineManager.Instance.Content.Load<SoundEffect>("sounds/WMA/level_complete_hole_v2");
        instance = sound.CreateInstance();
        instance.Volume = soundVolume;
        sounds.AddLast(new KeyValuePair<string, SoundEffectInstance>("level_complete_hole_v2", instance));

        sound = EngineManager.Instance.Content.Load<SoundEffect>("sounds/WMA/menu_clik");
        instance = sound.CreateInstance();
        instance.Volume = soundVolume;
        sounds.AddLast(new KeyValuePair<string, SoundEffectInstance>("menu_clik", instance));

        sound = EngineManager.Instance.Content.Load<SoundEffect>("sounds/WMA/menu_map_change_v1");
        instance = sound.CreateInstance();
        instance.Volume = soundVolume;
        sounds.AddLast(new KeyValuePair<string, SoundEffectInstance>("menu_map_change_v1", instance));

        sound = EngineManager.Instance.Content.Load<SoundEffect>("sounds/WMA/new_malpa_escape -");
        instance = sound.CreateInstance();
        instance.Volume = soundVolume;
        sounds.AddLast(new KeyValuePair<string, SoundEffectInstance>("new_malpa_escape -", instance));

        sound = EngineManager.Instance.Content.Load<SoundEffect>("sounds/WMA/new_zima_kreciola");
        instance = sound.CreateInstance();
        instance.Volume = soundVolume;
        sounds.AddLast(new KeyValuePair<string, SoundEffectInstance>("new_zima_kreciola", instance));

        sound = EngineManager.Instance.Content.Load<SoundEffect>("sounds/WMA/panda_kosmos_theme -");
        instance = sound.CreateInstance();
        instance.IsLooped = true;
        instance.Volume = backgroundVolume;
        sounds.AddLast(new KeyValuePair<string, SoundEffectInstance>("panda_kosmos_theme -", instance));

        sound = EngineManager.Instance.Content.Load<SoundEffect>("sounds/WMA/player_injury_04");
        instance = sound.CreateInstance();
        instance.Volume = soundVolume;
        sounds.AddLast(new KeyValuePair<string, SoundEffectInstance>("player_injury_04", instance));

        sound = EngineManager.Instance.Content.Load<SoundEffect>("sounds/WMA/pucharek -");
        instance = sound.CreateInstance();
        instance.Volume = medalVolume;
        sounds.AddLast(new KeyValuePair<string, SoundEffectInstance>("pucharek -", instance));

        sound = EngineManager.Instance.Content.Load<SoundEffect>("sounds/WMA/rolling_blades_v2");
        instance = sound.CreateInstance();
        instance.Volume = soundVolume;
        // The key keeps the .wma suffix, unlike the asset name, so callers must pass
        // "rolling_blades_v2.wma".
        sounds.AddLast(new KeyValuePair<string, SoundEffectInstance>("rolling_blades_v2.wma", instance));

        sound = EngineManager.Instance.Content.Load<SoundEffect>("sounds/WMA/score");
        instance = sound.CreateInstance();
        instance.Volume = soundVolume;
        sounds.AddLast(new KeyValuePair<string, SoundEffectInstance>("score", instance));

        sound = EngineManager.Instance.Content.Load<SoundEffect>("sounds/WMA/star");
        instance = sound.CreateInstance();
        instance.Volume = soundVolume;
        sounds.AddLast(new KeyValuePair<string, SoundEffectInstance>("star", instance));

        sound = EngineManager.Instance.Content.Load<SoundEffect>("sounds/WMA/switch");
        instance = sound.CreateInstance();
        instance.Volume = soundVolume;
        sounds.AddLast(new KeyValuePair<string, SoundEffectInstance>("switch", instance));

        sound = EngineManager.Instance.Content.Load<SoundEffect>("sounds/WMA/ufo_beam_suck");
        instance = sound.CreateInstance();
        instance.Volume = soundVolume;
        sounds.AddLast(new KeyValuePair<string, SoundEffectInstance>("ufo_beam_suck", instance));

        sound = EngineManager.Instance.Content.Load<SoundEffect>("sounds/WMA/ufo_flying_v4");
        instance = sound.CreateInstance();
        instance.Volume = soundVolume;
        sounds.AddLast(new KeyValuePair<string, SoundEffectInstance>("ufo_flying_v4", instance));

        sound = EngineManager.Instance.Content.Load<SoundEffect>("sounds/WMA/yuhu_02");
        instance = sound.CreateInstance();
        instance.Volume = soundVolume;
        sounds.AddLast(new KeyValuePair<string, SoundEffectInstance>("yuhu_02", instance));

        sound = EngineManager.Instance.Content.Load<SoundEffect>("sounds/WMA/yuhu_03");
        instance = sound.CreateInstance();
        instance.Volume = soundVolume;
        sounds.AddLast(new KeyValuePair<string, SoundEffectInstance>("yuhu_03", instance));

        sound = EngineManager.Instance.Content.Load<SoundEffect>("sounds/WMA/yuhu_09");
        instance = sound.CreateInstance();
        instance.Volume = soundVolume;
        sounds.AddLast(new KeyValuePair<string, SoundEffectInstance>("yuhu_09", instance));

        sound = EngineManager.Instance.Content.Load<SoundEffect>("sounds/WMA/yuhu_end");
        instance = sound.CreateInstance();
        instance.Volume = soundVolume;
        sounds.AddLast(new KeyValuePair<string, SoundEffectInstance>("yuhu_end", instance));

        sound = EngineManager.Instance.Content.Load<SoundEffect>("sounds/WMA/zwykle_odbicie");
        instance = sound.CreateInstance();
        instance.Volume = soundVolume;
        sounds.AddLast(new KeyValuePair<string, SoundEffectInstance>("zwykle_odbicie", instance));
    }

    public void registerSound(String name, String resource)
    {

    }

    /// <summary>
    /// Stops only entries that are Playing, so a paused instance stays paused; the "null" marker or
    /// an unknown key matches nothing.
    /// </summary>
    public void StopSoundEffevt(String name)
    {

        foreach (KeyValuePair<string, SoundEffectInstance> entry in sounds)
        {
            if (entry.Key.Equals(name) && entry.Value.State == SoundState.Playing)
                entry.Value.Stop();
        }
    }

    public void PlayAsBackground(String name)
    {
        // Reads MediaPlayer.GameHasControl directly instead of the cached field, so the check is
        // current at call time.
        if (MediaPlayer.GameHasControl)
        {
            if (Common.savedGameTEMP.musicOn == 1)
            {
                foreach (KeyValuePair<string, SoundEffectInstance> entry in sounds)
                {
                    if (entry.Key.Equals(name))
                    {
                        if (entry.Value.State == SoundState.Playing || entry.Value.State == SoundState.Stopped)
                        {
                            // Example: with currentBackground "lost_lollipop_03" and a request for
                            // "panda_kosmos_theme -", the old clip is stopped, the new one played
                            // and recorded, and continue skips the lower branch for this entry.
                            if (!name.Equals(currentBackground))
                            {
                                StopSoundEffevt(currentBackground);
                                entry.Value.Play();
                                currentBackground = name;
                                continue;
                            }
                        }

                        // Reached when the name is already the current background or the instance
                        // is paused; both branches play it and record the name.
                        if (currentBackground.Equals("null"))
                        {
                            entry.Value.Play();
                            currentBackground = name;
                        }
                        else
                        {
                            entry.Value.Play();
                            currentBackground = name;
                        }
                    }
                }
            }
        }
        else if (PromptGameHasControl != null && !Common.playerMP3)
        {
            // Prompts once: Common.playerMP3 is set right after, and later calls skip the prompt
            // while it stays true.
            PromptGameHasControl(this, EventArgs.Empty);
            Common.playerMP3 = true;
        }
    }

    /// <summary>
    /// Plays every entry with this key without checking GameHasControl; an unknown key does
    /// nothing.
    /// </summary>
    public void PlaySoundEffect(String name)
    {
        if (Common.savedGameTEMP.musicOn == 1)
        {
            foreach (KeyValuePair<string, SoundEffectInstance> entry in sounds)
            {
                if (entry.Key.Equals(name))
                {
                    try
                    {
                        entry.Value.Play();
                    }
                    catch (System.InvalidOperationException)
                    {
                        // Couldn't start song
                        if (PlaybackFailed != null)
                        {
                            // Unlike the song methods, nothing is cleared here, so the next call
                            // tries the same clip again.
                            PlaybackFailed(this, EventArgs.Empty);
                        }
                    }
                }
            }
        }
    }

}
}
