/*
 * Runs the module through Host the way the example program does: each test starts it with a reply
 * window and zone, then feeds ENABLE, TX$ and FM_SWT_MOD_$ and checks what RX$ and TO_SWT_MOD_$
 * carried. Output can arrive on a wait's timer thread, so every read and write of sent takes its
 * lock. Tests that need a reply window to close sleep in real time, through Quiet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Example;
using UserModule_DRARAVIK;
using Xunit;

public class DRARAVIKTests
{
    /// <summary>
    /// The echo the tests expect for PWR ON in zone 3: the sent frame, with its CR, followed by CR
    /// LF.
    /// </summary>
    private const string Echo = "RS232zone3[PWR ON]\r\r\n";
    private readonly List<(string Signal, string Text)> sent = new List<(string, string)>();
    private UserModuleClass_DRARAVIK module;
    /// <summary>
    /// Kept in hundredths so that Quiet can scale its sleep to the reply window.
    /// </summary>
    private int window;

    /// <summary>Starts the module as the host does, with a reply window of the given hundredths.</summary>
    private void Start(int rxWindow = 30, string zone = "3")
    {
        window = rxWindow;
        // The setting order matches parameters 10 to 15 as Host.Start assigns them.
        module = Host.Start(new[] { rxWindow.ToString(), zone, "9600", "8", "N", "1" },
            (signal, text) => { lock (sent) sent.Add((signal, text)); });
    }

    private void Input(string signal, string text) { Host.Input(module, signal, text); }

    private string[] On(string signal)
    {
        lock (sent) return sent.Where(s => s.Signal == signal).Select(s => s.Text).ToArray();
    }

    /// <summary>Enables the module and sends PWR ON, so the echo looked for is Echo.</summary>
    private void EnableAndSend()
    {
        Input("ENABLE", "1");
        Input("TX$", "PWR ON");
    }

    /// <summary>Waits until RX$ has carried something, five seconds at most, then one window more.</summary>
    private string[] Received()
    {
        // Polls every 10 ms, so a quick reply returns early and a missing one gives up after five
        // seconds.
        for (DateTime end = DateTime.UtcNow.AddSeconds(5); On("RX$").Length == 0 && DateTime.UtcNow < end;)
            Thread.Sleep(10);
        Quiet();
        return On("RX$");
    }

    /// <summary>
    /// Converts hundredths to milliseconds and adds a 200 ms margin, so a 30 window sleeps 500 ms.
    /// </summary>
    private void Quiet() { Thread.Sleep(window * 10 + 200); }

    [Fact]
    public void Startup_SendsPortSettings()
    {
        Start(zone: "2");
        Assert.Equal(new[] { "RS232para2[9600,8,N,1]\r" }, On("TO_SWT_MOD_$"));
    }

    [Fact]
    public void Enable_RisingEdgeResendsSettings()
    {
        Start();
        Input("ENABLE", "1");
        Input("ENABLE", "0");
        // One frame comes from startup and one from the rising edge; the falling edge adds none.
        Assert.Equal(Enumerable.Repeat("RS232para3[9600,8,N,1]\r", 2), On("TO_SWT_MOD_$"));
    }

    [Fact]
    public void Transmit_WrapsTextForZoneWhileEnabledOnly()
    {
        Start();
        EnableAndSend();
        Input("TX$", "PWR OFF");
        Input("ENABLE", "0");
        Input("TX$", "MUTE");
        // Skips the startup and enable frames; MUTE, sent while disabled, must add nothing.
        Assert.Equal(new[] { "RS232zone3[PWR ON]\r", "RS232zone3[PWR OFF]\r" }, On("TO_SWT_MOD_$").Skip(2));
    }

    [Fact]
    public void Receive_ForwardsTextAfterEchoOnceWindowCloses()
    {
        Start();
        EnableAndSend();
        Input("FM_SWT_MOD_$", "RS232zone3[PWR ON]\r");
        Input("FM_SWT_MOD_$", "\r\nOK\r\n");
        // Nothing may be forwarded before the window closes.
        Assert.Empty(On("RX$"));
        Assert.Equal(new[] { "OK\r\n" }, Received());
    }

    [Fact]
    public void Receive_DropsReplyWithoutEchoAndWhileDisabled()
    {
        Start();
        EnableAndSend();
        // This echo names PWR OFF, not the PWR ON that was sent.
        Input("FM_SWT_MOD_$", "RS232zone3[PWR OFF]\r\r\nOK\r\n");
        Quiet();
        Input("ENABLE", "0");
        Input("FM_SWT_MOD_$", Echo + "OK\r\n");
        Quiet();
        Assert.Empty(On("RX$"));
    }

    [Fact]
    public void Receive_WindowRestartsOnEachPieceAndTextBeforeEchoIsTaken()
    {
        Start(rxWindow: 50);
        EnableAndSend();
        Input("FM_SWT_MOD_$", "\r\n" + Echo);
        // Pieces arrive 300 ms apart inside a 500 ms window, 600 ms in all; a window that did not
        // restart would close between O and K and split the reply.
        Thread.Sleep(300);
        Input("FM_SWT_MOD_$", "O");
        Thread.Sleep(300);
        Input("FM_SWT_MOD_$", "K\r\n");
        Assert.Equal(new[] { "OK\r\n" }, Received());
    }

    [Fact]
    public void Enable_RisingEdgeDropsReplyStillGathered()
    {
        Start();
        EnableAndSend();
        Input("FM_SWT_MOD_$", Echo + "OK\r\n");
        Input("ENABLE", "0");
        // A rising edge must discard the reply gathered so far.
        Input("ENABLE", "1");
        Quiet();
        Assert.Empty(On("RX$"));
    }

    [Fact]
    public void EventAndMutexWrappersAnswerOneOrZero()
    {
        var signal = new UserModuleClass_DRARAVIK.__CEvent__();
        Assert.Equal(1, signal.Set());
        Assert.Equal(1, signal.Wait(0));
        signal.Set();
        signal.Reset();
        // After Reset, the earlier Set no longer satisfies the wait, so Wait(0) answers 0.
        Assert.Equal(0, signal.Wait(0));
        var mutex = new UserModuleClass_DRARAVIK.__CMutex__();
        Assert.Equal(1, mutex.WaitForMutex());
        mutex.ReleaseMutex();
        mutex.Close();
    }
}
