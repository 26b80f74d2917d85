/*
 * Mirrors a device's trace settings: the error, warning and message switches plus named modules.
 * Read sends the query command, turns each "name=value" reply into the fields or the module list,
 * and caches what the device reported in colReadCfg. Write pushes the fields and modules back one
 * command per setting, skipping any whose cached value already matches, so it relies on an earlier
 * Read.
 */
using System;
using System.Collections.Generic;
using Components3;

namespace Taltevan.C3
{
    public class TraceConfiguration
    {
        Collection colReadCfg = new CollectionClass();

        bool warningsEnabled = false;
        public bool WarningsEnabled

        {
            get
            {
                return warningsEnabled;
            }
            set
            {
                warningsEnabled = value;
            }
        }

        bool errorsEnabled = false;
        public bool ErrorsEnabled
        {
            get
            {
                return errorsEnabled;
            }
            set
            {
                errorsEnabled = value;
            }
        }

        bool messagesEnabled = false;
        public bool MessagesEnabled
        {
            get
            {
                return messagesEnabled;
            }
            set
            {
                messagesEnabled = value;
            }
        }

        List<Module> modules = new List<Module>();
        public List<Module> Modules
        {
            get
            {
                return modules;
            }
        }

        public class Module
        {
            public string name;
            public bool enabled;

            public Module(string name, bool enabled)
            {
                this.name = name;
                this.enabled = enabled;
            }

            public override string ToString()
            {
                return name;
            }
        }

        void ParseTraceResult(string s)
        {
            // An index below 1 rejects lines with no '=' (-1) and lines with an empty name (0).
            // For example "W=1" sets warningsEnabled, while "dsp=x" fails to parse, counts as 0
            // and adds a disabled module "dsp".
            int sepIdx = s.IndexOf('=');
            if (sepIdx < 1) return;

            string mod = s.Substring(0, sepIdx);
            string val = s.Substring(sepIdx+1);

            int iVal = 0;
            if (!int.TryParse(val, out iVal))
            {
                iVal = 0;
            }

            // Every name, including E, W, M and C, is cached as reported so ConfigModule can skip
            // unchanged values.
            colReadCfg[mod] = !(iVal == 0);

            if (mod == "E")
            {
                errorsEnabled = !(iVal == 0);
            }
            else if (mod == "W")
            {
                warningsEnabled = !(iVal == 0);
            }
            else if (mod == "M")
            {
                messagesEnabled = !(iVal == 0);
            }
            else if (mod == "C")
            {
                //ignore them.
            }
            else
            {
                // Any other name becomes a module, and the list is not checked for duplicates.
                modules.Add(new Module(mod, iVal != 0));
            }
        }

        /// <summary>
        /// Waits up to 3000 ms for a packet with command number 0x05, strips brackets and
        /// whitespace, and returns the text after "T:", so "[T:OK]\r\n" yields "OK". An empty
        /// string stands for a timeout or a reply without that prefix.
        /// </summary>
        string ReadTraceResult(YcpMaster ycp)
        {
            YcpPacket pkt = null;
            pkt = ycp.WaitForPacket(cmdNum: 0x05, timeoutMs: 3000);
            if (pkt == null)
            {
                return "";
            }

            string sRet = pkt.PacketData.ReadLpString();
            sRet = sRet.Trim(new char[] { '[', ']', ' ', '\r', '\n', '\t' });

            if (!sRet.StartsWith("T:"))
            {
                return "";
            }
            sRet = sRet.Substring(2);
            return sRet;
        }

        public bool Read(YcpMaster ycp)
        {
            string sRet;

            // Both are emptied first so a repeated Read does not append to the previous result. On
            // failure they hold whatever was parsed so far.
            colReadCfg.Reset();
            modules.Clear();

            byte port = 0;
            ycp.ClearReadBuffer();
            ycp.SendCommand("T:S",0,ref port);

            // The device must first acknowledge the query with OK, then send one setting per
            // packet and close the list with a second OK.
            sRet = ReadTraceResult(ycp);
            if (sRet != "OK")
            {
                return false;
            }

            sRet = ReadTraceResult(ycp);
            while (sRet != "OK" && sRet != "")
            {
                ParseTraceResult(sRet);
                sRet = ReadTraceResult(ycp);
            }

            // An empty reply also ends the loop, so this returns false when the list was cut off
            // by a timeout.
            return (sRet == "OK");
        }

        bool ConfigModule(YcpMaster ycp, string name, bool value)
        {
            // A setting that already matches the cached device value needs no command and counts
            // as success.
            bool currValue = (bool)colReadCfg.GetItemValue(name, false);
            if (currValue == value)
            {
                return true;
            }

            string sCmd = "T:" + name + "=" + (value ? "1" : "0");
            string sRet;
            byte port = 0;
            ycp.ClearReadBuffer();
            ycp.SendCommand(sCmd, 0, ref port);

            sRet = ReadTraceResult(ycp);
            if (sRet != "OK")
            {
                return false;
            }

            // Cached only once the device confirms it, so a rejected value is sent again by the
            // next Write.
            colReadCfg[name] = value;
            return true;
        }

        public bool Write(YcpMaster ycp)
        {
            // Stops at the first setting the device rejects or does not answer, and the settings
            // before it stay applied.
            if (!ConfigModule(ycp, "E", errorsEnabled)) return false;
            if (!ConfigModule(ycp, "W", warningsEnabled)) return false;
            if (!ConfigModule(ycp, "M", messagesEnabled)) return false;

            foreach (Module module in modules)
            {
                if (!ConfigModule(ycp, module.name, module.enabled)) return false;
            }

            return true;
        }
    }
}
