// Stand-in for the control system's S+ runtime (Crestron.Logos.SplusObjects): the module's base
// class, its signals and parameters, and timed waits. The host (the example program or a test)
// sets the parameters, hands values to the inputs and subscribes to the outputs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace Crestron.Logos.SplusObjects
{
    public enum CrestronStringEncoding { eEncodingASCII }

    public delegate void WaitFunction(object stateInfo);

    public class SignalEventArgs : EventArgs { }

    public class SplusExecutionContext
    {
        public int SourceCodeLine { get; set; }
    }

    public class InputChangeHandlerWrapper
    {
        public readonly Func<object, object> Handler;

        public InputChangeHandlerWrapper(Func<object, object> handler, bool unused) { Handler = handler; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class SplusStructAttribute : Attribute
    {
        public SplusStructAttribute(int id, bool isNvram, bool isStatic) { }
    }

    public class SplusStructureBase
    {
        public SplusStructureBase(SplusObject owner) { }

        /// <summary>Lists the structure's members; the module's NVRAM structure has none.</summary>
        public void PopulateCustomAttributeList(bool isNvram) { }
    }

    /// <summary>The module's base. Handlers, wait callbacks and FunctionMain run one at a time.</summary>
    public abstract class SplusObject
    {
        internal readonly object Sync = new object();
        private readonly List<Wait> waits = new List<Wait>();

        public readonly Dictionary<uint, DigitalInput> m_DigitalInputList = new Dictionary<uint, DigitalInput>();
        public readonly Dictionary<uint, BufferInput> m_StringInputList = new Dictionary<uint, BufferInput>();
        public readonly Dictionary<uint, StringOutput> m_StringOutputList = new Dictionary<uint, StringOutput>();
        public readonly Dictionary<uint, object> m_ParameterList = new Dictionary<uint, object>();
        protected SplusStructureBase NVRAM;

        protected SplusObject(string instanceName, string referenceId, CrestronStringEncoding encoding) { }

        public abstract object FunctionMain(object obj);
        public abstract void LogosSplusInitialize();

        protected SplusExecutionContext SplusThreadStartCode(SignalEventArgs args) { return SplusFunctionMainStartCode(); }
        protected SplusExecutionContext SplusThreadStartCode(Wait wait) { return SplusFunctionMainStartCode(); }

        protected SplusExecutionContext SplusFunctionMainStartCode()
        {
            Monitor.Enter(Sync);
            return new SplusExecutionContext();
        }

        protected void ObjectFinallyHandler() { Monitor.Exit(Sync); }
        protected void ObjectFinallyHandler(SignalEventArgs args) { ObjectFinallyHandler(); }

        protected void ObjectCatchHandler(Exception e) { Console.Error.WriteLine(e); }

        /// <summary>Returns at once: the host sets the parameters before it calls FunctionMain.</summary>
        protected void WaitForInitializationComplete() { }

        protected void MakeString(StringOutput output, string format, params object[] args)
        {
            output.Send(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        protected void MakeString(CrestronString target, string format, params object[] args)
        {
            target.UpdateValue(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        // The pending waits are read and changed only by code that already holds Sync.

        /// <summary>Calls the callback with its Wait after the given hundredths of a second.</summary>
        protected void CreateWait(string name, int hundredths, WaitFunction callback)
        {
            waits.Add(new Wait(this, hundredths, callback));
        }

        protected void CancelAllWait()
        {
            foreach (Wait wait in waits)
                wait.Timer.Dispose();
            waits.Clear();
        }

        internal bool IsPending(Wait wait) { return waits.Contains(wait); }
        internal void Remove(Wait wait) { waits.Remove(wait); }
    }

    public class Wait
    {
        private readonly SplusObject owner;
        internal readonly Timer Timer;

        internal Wait(SplusObject owner, int hundredths, WaitFunction callback)
        {
            this.owner = owner;
            Timer = new Timer(_ =>
            {
                // A wait cancelled while its timer was already firing does not run.
                lock (owner.Sync)
                    if (owner.IsPending(this))
                        callback(this);
            }, null, hundredths * 10, Timeout.Infinite);
        }

        public void RemoveFromList() { owner.Remove(this); }
    }

    public class DigitalInput
    {
        private readonly SplusObject owner;
        private ushort value;
        public readonly List<InputChangeHandlerWrapper> OnDigitalPush = new List<InputChangeHandlerWrapper>();

        public DigitalInput(uint index, SplusObject owner) { this.owner = owner; }

        /// <summary>Set by the host; a change from 0 to non-zero runs the OnDigitalPush handlers.</summary>
        public ushort Value
        {
            get { return value; }
            set
            {
                lock (owner.Sync)
                {
                    bool rising = this.value == 0 && value != 0;
                    this.value = value;
                    if (rising)
                        foreach (InputChangeHandlerWrapper wrapper in OnDigitalPush)
                            wrapper.Handler(new SignalEventArgs());
                }
            }
        }
    }

    public class BufferInput
    {
        private readonly SplusObject owner;
        private readonly int size;
        internal string Text = "";
        public readonly List<InputChangeHandlerWrapper> OnSerialChange = new List<InputChangeHandlerWrapper>();

        public BufferInput(uint index, int size, SplusObject owner)
        {
            this.owner = owner;
            this.size = size;
        }

        /// <summary>Called by the host: appends what fits in the buffer, then runs the OnSerialChange handlers.</summary>
        public void Append(string text)
        {
            lock (owner.Sync)
            {
                Text += text.Substring(0, Math.Min(text.Length, size - Text.Length));
                foreach (InputChangeHandlerWrapper wrapper in OnSerialChange)
                    wrapper.Handler(new SignalEventArgs());
            }
        }

        public override string ToString() { return Text; }
    }

    public class StringOutput
    {
        /// <summary>Raised with each text the module sends; the host subscribes to it.</summary>
        public event Action<string> Sent;

        public StringOutput(uint index, SplusObject owner) { }

        internal void Send(string text) { Sent?.Invoke(text); }
    }

    public class UShortParameter
    {
        public ushort Value;

        public UShortParameter(uint index, SplusObject owner) { }
    }

    public class StringParameter
    {
        public string Value = "";

        public StringParameter(uint index, SplusObject owner) { }

        public override string ToString() { return Value; }
    }

    public class CrestronString
    {
        private readonly int size;
        private string text = "";

        public CrestronString(CrestronStringEncoding encoding, int size, SplusObject owner) { this.size = size; }

        public void UpdateValue(string value) { text = value.Length > size ? value.Substring(0, size) : value; }

        public override string ToString() { return text; }
    }
}
