// Stand-in for the XDMessaging library, which NuGet does not serve: the part of its listener that
// the viewer uses, written from the viewer's calls. Each registered channel is a named pipe of
// that name; every connection to it carries one message as UTF-8 text, which is raised as
// MessageReceived on the thread that registered the channel when that thread has a
// synchronisation context (the UI thread), else on a pool thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace XDMessaging
{
    public sealed class DataGram
    {
        public DataGram(string Channel, string Message)
        {
            this.Channel = Channel;
            this.Message = Message;
        }

        public string Channel { get; }
        public string Message { get; }
    }

    public sealed class XDMessageEventArgs : EventArgs
    {
        public XDMessageEventArgs(DataGram DataGram)
        {
            this.DataGram = DataGram;
        }

        public DataGram DataGram { get; }
    }

    public delegate void XDMessageHandler(object sender, XDMessageEventArgs e);

    public sealed class XDListener
    {
        private readonly CancellationTokenSource Closing = new CancellationTokenSource();
        private readonly HashSet<string> Channels = new HashSet<string>();

        public event XDMessageHandler MessageReceived;

        public void RegisterChannel(string ChannelName)
        {
            lock (Channels)
            {
                if (Closing.IsCancellationRequested || !Channels.Add(ChannelName))
                    return;
            }
            SynchronizationContext Context = SynchronizationContext.Current;
            Task.Run(() => ListenAsync(ChannelName, Context));
        }

        public void DestroyHandle()
        {
            Closing.Cancel();
        }

        private async Task ListenAsync(string ChannelName, SynchronizationContext Context)
        {
            while (!Closing.IsCancellationRequested)
            {
                string Message;
                try
                {
                    using (var Pipe = new NamedPipeServerStream(ChannelName, PipeDirection.In, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                    {
                        await Pipe.WaitForConnectionAsync(Closing.Token);
                        using (var Reader = new StreamReader(Pipe, Encoding.UTF8))
                        {
                            Message = await Reader.ReadToEndAsync(Closing.Token);
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                catch (IOException)
                {
                    // The sender went away mid-message, or the pipe could not be opened: try again
                    // shortly.
                    await Task.Delay(100);
                    continue;
                }

                var Args = new XDMessageEventArgs(new DataGram(ChannelName, Message));
                if (Context != null)
                    Context.Post(_ => MessageReceived?.Invoke(this, Args), null);
                else
                    MessageReceived?.Invoke(this, Args);
            }
        }
    }
}
