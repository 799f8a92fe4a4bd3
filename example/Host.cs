using System;
using Crestron.Logos.SplusObjects;
using UserModule_DRARAVIK;

namespace Example
{
    /// <summary>Does the control system's part: sets the module up and carries its signals.</summary>
    public static class Host
    {
        /// <summary>
        /// Creates and initialises the module, sets RXWINDOW, ZONE, BAUDRATE, DATABITS, PARITY and
        /// STOPBITS from the settings, hands each text sent on RX$ or TO_SWT_MOD_$ to sent, then
        /// calls FunctionMain.
        /// </summary>
        public static UserModuleClass_DRARAVIK Start(string[] settings, Action<string, string> sent)
        {
            var module = new UserModuleClass_DRARAVIK("DRARAVIK", "1", CrestronStringEncoding.eEncodingASCII);
            module.LogosSplusInitialize();
            for (uint i = 0; i < 6; i++)
            {
                switch (module.m_ParameterList[10 + i])
                {
                    case UShortParameter number: number.Value = ushort.Parse(settings[i]); break;
                    case StringParameter text: text.Value = settings[i]; break;
                }
            }
            module.m_StringOutputList[0].Sent += text => sent("RX$", text);
            module.m_StringOutputList[1].Sent += text => sent("TO_SWT_MOD_$", text);
            module.FunctionMain(null);
            return module;
        }

        /// <summary>Sets ENABLE, or hands text to TX$ or FM_SWT_MOD_$; any other signal is passed over.</summary>
        public static void Input(UserModuleClass_DRARAVIK module, string signal, string text)
        {
            switch (signal)
            {
                case "ENABLE": module.m_DigitalInputList[0].Value = (ushort)(text == "0" ? 0 : 1); break;
                case "TX$": module.m_StringInputList[0].Append(text); break;
                case "FM_SWT_MOD_$": module.m_StringInputList[1].Append(text); break;
            }
        }
    }
}
