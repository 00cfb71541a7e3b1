/*
 * Queues notification sound requests from any thread and plays them one at a time on a background
 * loop that the constructor starts. Each Play method builds a SoundRequest, adds it to a blocking
 * collection, releases a semaphore and returns the request's task. That task completes with true
 * when the sound played, false when it was skipped or disabled, or faults on a playback error. The
 * loop waits on the semaphore, sleeps for the configured playback delay, then drains the queue so
 * that only the last request taken is played and earlier ones finish with false. Dispose cancels
 * the loop's token and disposes the shared SoundPlayer.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Media;
using System.Threading;
using System.Threading.Tasks;

using BRARIVIA.Platform.Providers.Notifications.Sounds;

using Utils.Common.Logging;

/// <summary>
/// Notification sounds service.
/// </summary>
internal sealed class SoundQueuePlayer : BaseLoggerSource, ISoundPlayer, IDisposable
{
    private readonly IPlatformSoundProvider _soundService;

    private readonly ISoundsSettingsProvider _appSoundsOptions;

    private readonly SoundPlayer _soundPlayer;

    /// <summary>
    /// Holds pending requests; EnqueueRequest fills it and only HandleSounds takes from it.
    /// </summary>
    private readonly BlockingCollection<SoundRequest> _soundsRequests = new();

    /// <summary>
    /// Starts at zero and is released once per enqueued request, so the loop sleeps until work
    /// arrives. One wake can drain several requests, leaving extra counts that cause later passes
    /// to find the queue empty.
    /// </summary>
    private readonly SemaphoreSlim _semaphoreSlim = new(initialCount: 0);

    /// <summary>
    /// Cancelled by Dispose; it ends both the semaphore wait and the delay in HandleSounds.
    /// </summary>
    private readonly CancellationTokenSource _cancellationTokenSource = new();

    /// <summary>
    /// Creates an instance.
    /// </summary>
    /// <param name="logger">Logger.</param>
    /// <param name="soundService">Sounds service.</param>
    /// <param name="appSoundsOptions">Application sounds options.</param>
    public SoundQueuePlayer(Logger logger, IPlatformSoundProvider soundService, ISoundsSettingsProvider appSoundsOptions)
    {
      if (logger is null)
        throw new ArgumentNullException(nameof(logger));

      if (soundService is null)
        throw new ArgumentNullException(nameof(soundService));

      if (appSoundsOptions is null)
        throw new ArgumentNullException(nameof(appSoundsOptions));

      this._soundService = soundService;
      this._appSoundsOptions = appSoundsOptions;
      this._soundPlayer = new SoundPlayer();
      this.LoggerId = new Guid("00000000-0000-0000-0000-000000000001");
      this.LoggerName = "SoundQueuePlayer";
      this.ParentLoggerSource = logger;
      // Starts the single consumer loop, so every request is played there and never on the
      // caller's thread.
      Task.Run(new Action(this.HandleSounds));
    }

    /// <inheritdoc/>
    public Task<bool> PlaySoundAsync(PlatformSounds sound, bool replaceAll = false)
      => this.EnqueueRequest(sound, fileName: null, name: null, replaceAll);

    /// <inheritdoc/>
    public Task<bool> PlaySoundByNameAsync(string fileName, bool replaceAll = false)
      => fileName is not null ? this.EnqueueRequest(sound: null, fileName, name: null, replaceAll)
        : throw new ArgumentNullException(nameof(fileName));

    /// <summary>
    /// Plays a sound provided by name.
    /// </summary>
    public Task<bool> PlaySoundFromResourceAsync(string name, bool replaceAll = false)
      => name is not null ? this.EnqueueRequest(sound: null, fileName: null, name, replaceAll)
        : throw new ArgumentNullException(nameof(name));

    /// <inheritdoc/>
    public void Dispose()
    {
      this._cancellationTokenSource.Cancel();
      this._soundPlayer?.Dispose();
    }

    private Task<bool> EnqueueRequest(PlatformSounds? sound, string? fileName, string? name, bool replaceAll)
    {
      SoundRequest request = new(sound, fileName, name, replaceAll);
      this.LogDebug("Play sound request {Request}", request);
      // The request is added before the semaphore is released, so the woken loop can find it.
      this._soundsRequests.Add(request);
      this._semaphoreSlim.Release();
      return request.GetCompletion().Task;
    }

    private async void HandleSounds()
    {
      do
      {
        try
        {
          await this._semaphoreSlim.WaitAsync(this._cancellationTokenSource.Token);
          // The delay lets requests that arrive in quick succession pile up, so that only the
          // newest of them is played.
          await Task.Delay(this._appSoundsOptions.GetPlaybackDelay(), this._cancellationTokenSource.Token);
        }
        catch (OperationCanceledException)
        {
          return;
        }

        SoundRequest? lastRequest = null;
        // Drains without blocking (timeout 0). Example: with A, B and C queued and no replaceAll,
        // A and B complete false and C is played. If B had replaceAll, the loop stops after B, A
        // completes false, B is played, and C waits for a later pass.
        while (this._soundsRequests.TryTake(out SoundRequest request, 0))
        {
          if (lastRequest.HasValue)
          {
            this.LogDebug("Skip request because sound was replaced {Request}", lastRequest);
            lastRequest.Value.GetCompletion().SetResult(false);
          }

          lastRequest = request;

          if (request.IsImmediate())
            break;
        }

        if (lastRequest.HasValue)
        {
          DateTime now = DateTime.Now;
          SoundRequest request = lastRequest.Value;
          var requestResult = request.GetCompletion();
          // Ordinary requests older than the sound timeout are dropped with false, while
          // replaceAll requests play regardless of age. For example, with a 2 s timeout a request
          // created 3 s earlier is skipped.
          if (now - request.Time < _appSoundsOptions.GetSoundTimeout() || request.IsImmediate())
          {
            try
            {
              this.LogDebug("Play sound from request {Request}", lastRequest);
              bool playSound = this.PlaySoundCore(request);
              this.LogDebug("Notification playing result {Result}", playSound);
              requestResult.SetResult(playSound);
            }
            catch (Exception ex)
            {
              this.LogError("NotificationSoundsService play sound error", ex, true);
              // Playback errors, such as a missing file, fault the caller's task rather than
              // ending the loop.
              requestResult.SetException(ex);
            }
          }
          else
          {
            this.LogDebug("Skip request because expired {Request}", lastRequest);
            requestResult.SetResult(false);
          }
        }
      }
      while (!this._cancellationTokenSource.IsCancellationRequested);
    }

    /// <summary>
    /// Chooses the source in priority order: platform sound, then file path, then resource name.
    /// Each public method sets only one of these, so the final throw is reached only when none is
    /// set.
    /// </summary>
    private bool PlaySoundCore(in SoundRequest request)
    {
      if (request.GetPlatformSound().HasValue)
        return this.PlayFromPlatformSound(request.GetPlatformSound().GetValueOrDefault());

      if (request.GetFilePath() is not null)
        return this.PlayFromFile(request.GetFilePath());

      if (request.Name is not null)
        return this.PlayFromStream(request.Name);

      throw new InvalidOperationException("NotificationSoundsService request is invalid");
    }

    private bool PlayFromPlatformSound(PlatformSounds sound)
    {
      // A sound the platform provider reports as disabled completes with false, not an error.
      if (!this._soundService.IsSoundEnabled(sound))
        return false;

      this.PlayFromStreamCore(this._soundService.GetSoundStream(sound));

      return true;
    }

    private bool PlayFromFile(string fileName)
    {
      if (!File.Exists(fileName))
        throw new InvalidOperationException($"Sound file {fileName} does not exists");

      this.PlayFromStreamCore(File.OpenRead(fileName));

      return true;
    }

    private bool PlayFromStream(string name)
    {
      Stream stream = this._soundService.GetSoundStreamByName(name);
      // The provider reports a missing resource by returning Stream.Null.
      if (stream == Stream.Null)
        throw new InvalidOperationException($"Sound file {name} could not be retrieved from the assembly's streams");

      this.PlayFromStreamCore(stream);

      return true;
    }

    private void PlayFromStreamCore(Stream stream)
    {
      SoundPlayer player = this._soundPlayer;
      // Locks the shared player so that loading and playing are not interleaved. PlaySync blocks
      // the loop until the sound ends, which keeps playback strictly sequential.
      lock (player)
      {
        LoadSound(stream);
        if (this._soundPlayer.IsLoadCompleted)
          this._soundPlayer.PlaySync();
      }
    }

    private void LoadSound(Stream stream)
    {
      // Load runs synchronously, so the stream is consumed before this using block disposes it.
      using (stream)
      {
        this._soundPlayer.Stream = stream;
        this._soundPlayer.Load();
      }
    }

    /// <summary>
    /// Request record with one source set. Time is captured at creation for the expiry check. The
    /// TaskCompletionSource is a reference, so every copy of the struct completes the same task
    /// returned to the caller.
    /// </summary>
    private readonly struct SoundRequest
    {
        private readonly PlatformSounds? _sound;

        private readonly string? _fileName;

        private readonly string? _name;

        private readonly bool _replaceAll;

        private readonly DateTime _time;

        private readonly TaskCompletionSource<bool> _result;

        public SoundRequest(in PlatformSounds? sound, string? fileName, string? name, bool replaceAll)
        {
            _sound = sound;
            _fileName = fileName;
            _name = name;
            _replaceAll = replaceAll;
            _time = DateTime.Now;
            _result = new TaskCompletionSource<bool>();
        }

        public PlatformSounds? GetPlatformSound() => this._sound;

        public string? GetFilePath() => this._fileName;

        public string? Name => this._name;

        public bool IsImmediate() => this._replaceAll;

        public DateTime Time => this._time;

        public TaskCompletionSource<bool> GetCompletion() => this._result;

        public void Fail(string message) => this.GetCompletion().SetException(new InvalidOperationException(message));

        public override string ToString() => $"Sound - {this.GetPlatformSound()?.ToString() ?? this.GetFilePath() ?? this.Name}, created at {Time:yyyy-MM-dd hh:mm:ss.fff}, replace - {this.IsImmediate()}";
    }
}
