namespace Utils.Common.Network.Sessions
{
	using System;
	using System.Threading;
	using System.Threading.Tasks;

	/// <summary>
	/// What sessions share: the events, the state, and one task that connects and then receives
	/// until the connection ends. Sends are written one at a time.
	/// </summary>
	public abstract class NetworkSession : INetworkSession
	{
		private readonly SemaphoreSlim sendLock = new SemaphoreSlim(1, 1);
		private CancellationTokenSource cancellation;
		private int alive;

		public bool IsAlive => this.alive == 1;

		public event Action Opened;

		public event Action Closed;

		public event Action<Exception> Error;

		public event Action<ReadOnlyMemory<byte>> NewData;

		public void Open()
		{
			if (Interlocked.Exchange(ref this.alive, 1) == 1)
				return;

			this.cancellation = new CancellationTokenSource();
			Task.Run(() => RunAsync(this.cancellation.Token));
		}

		public void Close()
		{
			this.cancellation?.Cancel();
		}

		public void Send(byte[] data)
		{
			this.sendLock.Wait();
			try
			{
				SendAsync(data, this.cancellation.Token).GetAwaiter().GetResult();
			}
			finally
			{
				this.sendLock.Release();
			}
		}

		protected abstract Task ConnectAsync(CancellationToken token);

		/// <summary>
		/// Receives until the connection ends, passing each message to <see cref="OnNewData"/>.
		/// </summary>
		protected abstract Task ReceiveAsync(CancellationToken token);

		protected abstract Task SendAsync(byte[] data, CancellationToken token);

		protected abstract void Disconnect();

		protected void OnNewData(ReadOnlyMemory<byte> data) => NewData?.Invoke(data);

		private async Task RunAsync(CancellationToken token)
		{
			try
			{
				await ConnectAsync(token);
				Opened?.Invoke();
				await ReceiveAsync(token);
			}
			catch (OperationCanceledException) when (token.IsCancellationRequested)
			{
			}
			catch (Exception ex)
			{
				Error?.Invoke(ex);
			}
			finally
			{
				Disconnect();
				this.alive = 0;
				Closed?.Invoke();
			}
		}
	}
}
