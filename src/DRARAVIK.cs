/*
 * Relays serial text between a TX$ input and a switch-module link, wrapping outgoing text in a
 * zone-numbered "RS232zone" frame and forwarding replies to RX$. Each TX$ change, while ENABLE is
 * high, records the exact echo expected back in SLAST$ and sends the framed text on TO_SWT_MOD$.
 * Text arriving on FM_SWT_MOD$ restarts one RXWINDOW-long wait. When the input stays quiet for
 * that window, the callback strips everything up to and including the echo and emits the rest on
 * RX$. The serial settings are sent as an "RS232para" frame at startup and again on each ENABLE
 * push.
 */
using System;
using Crestron.Logos.SplusObjects;
using Crestron.Logos.SplusLibrary;
using Crestron.SimplSharp;

namespace UserModule_DRARAVIK
{
    /// <summary>
    /// Holds the module's signals and its two shared strings: SLAST$, the last expected echo, and
    /// SJUNK$, where the stripped prefix ends up.
    /// </summary>
    public class UserModuleClass_DRARAVIK : SplusObject
    {
        /// <summary>
        /// Signal indexes used to register each input and output in the base lists; the parameters
        /// use separate indexes from 10 upward.
        /// </summary>
        private const uint ENABLE__DigitalInput__ = 0;
        private const uint TX__DOLLAR____AnalogSerialInput__ = 0;
        private const uint FM_SWT_MOD___DOLLAR____AnalogSerialInput__ = 1;
        private const uint RX__DOLLAR____AnalogSerialOutput__ = 0;
        private const uint TO_SWT_MOD___DOLLAR____AnalogSerialOutput__ = 1;
        private const uint RXWINDOW__Parameter__ = 10;
        private const uint ZONE__Parameter__ = 11;
        private const uint BAUDRATE__Parameter__ = 12;
        private const uint DATABITS__Parameter__ = 13;
        private const uint PARITY__Parameter__ = 14;
        private const uint STOPBITS__Parameter__ = 15;
        private Crestron.Logos.SplusObjects.DigitalInput ENABLE;
        private Crestron.Logos.SplusObjects.BufferInput TX__DOLLAR__;
        private Crestron.Logos.SplusObjects.BufferInput FM_SWT_MOD___DOLLAR__;
        private Crestron.Logos.SplusObjects.StringOutput RX__DOLLAR__;
        private Crestron.Logos.SplusObjects.StringOutput TO_SWT_MOD___DOLLAR__;
        private Crestron.Logos.SplusObjects.UShortParameter RXWINDOW;
        private Crestron.Logos.SplusObjects.UShortParameter ZONE;
        private Crestron.Logos.SplusObjects.StringParameter BAUDRATE;
        private Crestron.Logos.SplusObjects.StringParameter DATABITS;
        private Crestron.Logos.SplusObjects.StringParameter PARITY;
        private Crestron.Logos.SplusObjects.StringParameter STOPBITS;
        private Crestron.Logos.SplusObjects.CrestronString SLAST__DOLLAR__;
        private Crestron.Logos.SplusObjects.CrestronString SJUNK__DOLLAR__;
        private WaitFunction __SPLS_TMPVAR__WAITLABEL_2___Callback;
        private SplusNVRAM _SplusNVRAM;
        
        /// <summary>
        /// A rising edge on ENABLE drops any half-gathered text in both buffers, then resends the
        /// serial settings. For zone 2 with parameters "9600", "8", "N", "1", the output is
        /// "RS232para2[9600,8,N,1]\r".
        /// </summary>
        object ENABLE_OnPush_0(Object __EventInfo__)
        {
            Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
            try
            {
                SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
                __context__.SourceCodeLine = 77;
                Functions.ClearBuffer ( TX__DOLLAR__ ) ; 
                __context__.SourceCodeLine = 78;
                Functions.ClearBuffer ( FM_SWT_MOD___DOLLAR__ ) ; 
                __context__.SourceCodeLine = 79;
                MakeString ( TO_SWT_MOD___DOLLAR__ , "RS232para{0:d}[{1},{2},{3},{4}]\r", (short)ZONE.Value, BAUDRATE  , DATABITS  , PARITY  , STOPBITS  ) ; 
                
            }
            catch(Exception e) { ObjectCatchHandler(e); }
            finally { ObjectFinallyHandler(__SignalEventArg__); }
            return this;
            
        }
        
    /// <summary>
    /// Each change while enabled cancels any pending wait and starts a new one, so the callback
    /// only runs once FM_SWT_MOD$ has been quiet for RXWINDOW. That lets a reply arriving in
    /// several pieces gather in the buffer first.
    /// </summary>
    object FM_SWT_MOD___DOLLAR___OnChange_1 ( Object __EventInfo__ )
    {
        Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
        try
        {
            SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
            __context__.SourceCodeLine = 84;
            if ( Functions.TestForTrue  ( ( ENABLE  .Value)  ) ) 
                {
                __context__.SourceCodeLine = 86;
                // CancelAllWait also stops a window started by an earlier reply, so replies closer
                // together than RXWINDOW are judged as one buffer.
                CancelAllWait ( ) ; 
                __context__.SourceCodeLine = 87;
                CreateWait ( "__SPLS_TMPVAR__WAITLABEL_2__" , (ushort)( RXWINDOW .Value ) , __SPLS_TMPVAR__WAITLABEL_2___Callback ) ;
                }
            
            else 
                {
                // While disabled, incoming text is discarded so it cannot mix with a later reply.
                __context__.SourceCodeLine = 100;
                Functions.ClearBuffer ( FM_SWT_MOD___DOLLAR__ ) ; 
                }
            
            
        }
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler(__SignalEventArg__); }
        return this;
        
    }
    
/// <summary>
/// Runs when the receive window expires; it must take itself off the wait list before doing any
/// work.
/// </summary>
public void __SPLS_TMPVAR__WAITLABEL_2___CallbackFn( object stateInfo )
{
    
    try
    {
        Wait __LocalWait__ = (Wait)stateInfo;
        SplusExecutionContext __context__ = SplusThreadStartCode(__LocalWait__);
        __LocalWait__.RemoveFromList();
        
            __context__.SourceCodeLine = 89;
            // Find returns the position of SLAST$ in the buffer, or 0 if it is absent. Zero means
            // no echo of the last command arrived, and the whole buffer is thrown away.
            if ( Functions.TestForTrue  ( ( Functions.Find( SLAST__DOLLAR__ , FM_SWT_MOD___DOLLAR__))  ) ) 
                {
                __context__.SourceCodeLine = 91;
                // Remove cuts the buffer from its start through the end of the first SLAST$ match.
                // For example, with SLAST$ "RS232zone3[abc]\r\r\n" and a buffer
                // "RS232zone3[abc]\r\r\nOK", the cut part goes to SJUNK$ and "OK" stays behind.
                SJUNK__DOLLAR__  .UpdateValue ( Functions.Remove ( SLAST__DOLLAR__ , FM_SWT_MOD___DOLLAR__ )  ) ; 
                __context__.SourceCodeLine = 92;
                // What remains after the echo is the reply. It is sent even when empty, for
                // example when only the echo arrived.
                MakeString ( RX__DOLLAR__ , "{0}", FM_SWT_MOD___DOLLAR__ ) ; 
                __context__.SourceCodeLine = 93;
                Functions.ClearBuffer ( FM_SWT_MOD___DOLLAR__ ) ; 
                }
            
            else 
                {
                __context__.SourceCodeLine = 96;
                Functions.ClearBuffer ( FM_SWT_MOD___DOLLAR__ ) ; 
                }
            
        
        
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(); }
    
}

/// <summary>
/// Frames each TX$ change for the configured zone. The expected echo in SLAST$ has "\r\r\n" at the
/// end, while the outgoing frame ends in "\r". The callback matches the reply against that longer
/// form.
/// </summary>
object TX__DOLLAR___OnChange_2 ( Object __EventInfo__ )
{
    Crestron.Logos.SplusObjects.SignalEventArgs __SignalEventArg__ = (Crestron.Logos.SplusObjects.SignalEventArgs)__EventInfo__;
    try
    {
        SplusExecutionContext __context__ = SplusThreadStartCode(__SignalEventArg__);
        __context__.SourceCodeLine = 105;
        if ( Functions.TestForTrue  ( ( ENABLE  .Value)  ) ) 
            {
            __context__.SourceCodeLine = 107;
            // SLAST$ must be set before the frame goes out, so that a reply cannot be checked
            // against the previous command's echo.
            MakeString ( SLAST__DOLLAR__ , "RS232zone{0:d}[{1}]\r\r\n", (short)ZONE.Value, TX__DOLLAR__ ) ; 
            __context__.SourceCodeLine = 108;
            MakeString ( TO_SWT_MOD___DOLLAR__ , "RS232zone{0:d}[{1}]\r", (short)ZONE.Value, TX__DOLLAR__ ) ; 
            __context__.SourceCodeLine = 109;
            // Clearing TX$ makes the next change hold only new text instead of text added to what
            // was already sent.
            Functions.ClearBuffer ( TX__DOLLAR__ ) ; 
            }
        
        else 
            {
            __context__.SourceCodeLine = 112;
            Functions.ClearBuffer ( TX__DOLLAR__ ) ; 
            }
        
        
    }
    catch(Exception e) { ObjectCatchHandler(e); }
    finally { ObjectFinallyHandler(__SignalEventArg__); }
    return this;
    
}

/// <summary>
/// Sends the serial settings once, after the framework finishes initializing, so parameter values
/// are readable before the frame is built.
/// </summary>
public override object FunctionMain (  object __obj__ ) 
    { 
    try
        {
        SplusExecutionContext __context__ = SplusFunctionMainStartCode();
        __context__.SourceCodeLine = 118;
        WaitForInitializationComplete ( ) ; 
        __context__.SourceCodeLine = 119;
        MakeString ( TO_SWT_MOD___DOLLAR__ , "RS232para{0:d}[{1},{2},{3},{4}]\r", (short)ZONE.Value, BAUDRATE  , DATABITS  , PARITY  , STOPBITS  ) ; 
        
        
        }
        
        catch(Exception e) { ObjectCatchHandler(e); }
        finally { ObjectFinallyHandler( ); }
        return __obj__;
        }
    
/// <summary>
/// Builds the strings and signals and adds each to the base lists under its index constant. It then
/// attaches the three change handlers.
/// </summary>
public override void LogosSplusInitialize()
{
    _SplusNVRAM = new SplusNVRAM( this ); 
    // SLAST$ holds 256 characters, the same as the BufferInputs. A framed echo longer than that
    // cannot be stored whole, so it would never be found.
    SLAST__DOLLAR__  = new Crestron.Logos.SplusObjects.CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 256, this );
    SJUNK__DOLLAR__  = new Crestron.Logos.SplusObjects.CrestronString( Crestron.Logos.SplusObjects.CrestronStringEncoding.eEncodingASCII, 256, this );
    
    ENABLE = new Crestron.Logos.SplusObjects.DigitalInput( ENABLE__DigitalInput__, this );
    m_DigitalInputList.Add( ENABLE__DigitalInput__, ENABLE );
    
    RX__DOLLAR__ = new Crestron.Logos.SplusObjects.StringOutput( RX__DOLLAR____AnalogSerialOutput__, this );
    m_StringOutputList.Add( RX__DOLLAR____AnalogSerialOutput__, RX__DOLLAR__ );
    
    TO_SWT_MOD___DOLLAR__ = new Crestron.Logos.SplusObjects.StringOutput( TO_SWT_MOD___DOLLAR____AnalogSerialOutput__, this );
    m_StringOutputList.Add( TO_SWT_MOD___DOLLAR____AnalogSerialOutput__, TO_SWT_MOD___DOLLAR__ );
    
    TX__DOLLAR__ = new Crestron.Logos.SplusObjects.BufferInput( TX__DOLLAR____AnalogSerialInput__, 256, this );
    m_StringInputList.Add( TX__DOLLAR____AnalogSerialInput__, TX__DOLLAR__ );
    
    FM_SWT_MOD___DOLLAR__ = new Crestron.Logos.SplusObjects.BufferInput( FM_SWT_MOD___DOLLAR____AnalogSerialInput__, 256, this );
    m_StringInputList.Add( FM_SWT_MOD___DOLLAR____AnalogSerialInput__, FM_SWT_MOD___DOLLAR__ );
    
    RXWINDOW = new Crestron.Logos.SplusObjects.UShortParameter( RXWINDOW__Parameter__, this );
    m_ParameterList.Add( RXWINDOW__Parameter__, RXWINDOW );
    
    ZONE = new Crestron.Logos.SplusObjects.UShortParameter( ZONE__Parameter__, this );
    m_ParameterList.Add( ZONE__Parameter__, ZONE );
    
    BAUDRATE = new Crestron.Logos.SplusObjects.StringParameter( BAUDRATE__Parameter__, this );
    m_ParameterList.Add( BAUDRATE__Parameter__, BAUDRATE );
    
    DATABITS = new Crestron.Logos.SplusObjects.StringParameter( DATABITS__Parameter__, this );
    m_ParameterList.Add( DATABITS__Parameter__, DATABITS );
    
    PARITY = new Crestron.Logos.SplusObjects.StringParameter( PARITY__Parameter__, this );
    m_ParameterList.Add( PARITY__Parameter__, PARITY );
    
    STOPBITS = new Crestron.Logos.SplusObjects.StringParameter( STOPBITS__Parameter__, this );
    m_ParameterList.Add( STOPBITS__Parameter__, STOPBITS );
    
    
    // The wait delegate is created before the handlers are attached, because the FM_SWT_MOD$
    // handler passes it to CreateWait.
    __SPLS_TMPVAR__WAITLABEL_2___Callback = new WaitFunction( __SPLS_TMPVAR__WAITLABEL_2___CallbackFn );
    
    
    ENABLE.OnDigitalPush.Add( new Crestron.Logos.SplusObjects.InputChangeHandlerWrapper( ENABLE_OnPush_0, false ) );
    FM_SWT_MOD___DOLLAR__.OnSerialChange.Add( new Crestron.Logos.SplusObjects.InputChangeHandlerWrapper( FM_SWT_MOD___DOLLAR___OnChange_1, false ) );
    TX__DOLLAR__.OnSerialChange.Add( new Crestron.Logos.SplusObjects.InputChangeHandlerWrapper( TX__DOLLAR___OnChange_2, false ) );
    
    
    _SplusNVRAM.PopulateCustomAttributeList( true );
    
    NVRAM = _SplusNVRAM;
    
}

public UserModuleClass_DRARAVIK ( string InstanceName, string ReferenceID, Crestron.Logos.SplusObjects.CrestronStringEncoding nEncodingType ) : base( InstanceName, ReferenceID, nEncodingType )
{
    
    
}

/// <summary>
/// Empty non-volatile structure; the module keeps no values of its own across restarts.
/// </summary>
[SplusStructAttribute(-1, true, false)]
public class SplusNVRAM : Crestron.Logos.SplusObjects.SplusStructureBase
{

public SplusNVRAM( SplusObject __caller__ ) : base( __caller__ ) {}
}

/// <summary>
/// Wraps CEvent so Reset, Set and Wait report their bool results as 1 or 0.
/// </summary>
public class __CEvent__ : CEvent
{
public __CEvent__() : base() {}
public new int Reset() { if(base.Reset()) return 1; else return 0; }
public new int Set() { if(base.Set()) return 1; else return 0; }
public new int Wait( int timeOutInMs ) { if(base.Wait( timeOutInMs )) return 1; else return 0; }
}
/// <summary>
/// Wraps CMutex in the same way: WaitForMutex returns 1 or 0, and Close and ReleaseMutex pass
/// straight through to the base.
/// </summary>
public class __CMutex__ : CMutex
{
public __CMutex__() : base() {}
public new void Close() { base.Close(); }
public new void ReleaseMutex() { base.ReleaseMutex(); }
public new int WaitForMutex() { if(base.WaitForMutex()) return 1; else return 0; }
}

}
}
