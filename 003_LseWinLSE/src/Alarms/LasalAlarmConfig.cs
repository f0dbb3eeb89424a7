/*
 * Holds one alarm's configuration: a link label, priority, check bit, group, user setting, eight
 * color scheme links and two texts, all filled from a project file by Read. PrepaireData then
 * looks up the linked variable in the project and, if that variable's station is in the given
 * list, asks a data queue receiver for the alarm number, mode and memory parameter labels. The
 * read-only properties expose those three results. PrepaireData depends on Link, which gets a
 * value only from Read or the public setter.
 */
using LseWin.LSE.Project;
using OnlineEvnofen.Lasal32;
using LseWin.LSE.Communication;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Properties;
using LseWin.LSE.Variables;

namespace LseWin.LSE.Alarms
{
    class LasalAlarmConfig : ILasalAlarmConfig
    {
        /// <summary>
        /// Filled only by PrepaireData through the receiver; until then it stays null, and alano
        /// and mode stay zero.
        /// </summary>
        private IVarLabel[] mem_parameter;
        private uint alano;
        private uint mode;

        /// <summary>
        /// Project whose variable list PrepaireData uses to resolve Link.
        /// </summary>
        ILasalProject project;

        public string Label { get; set; }
        public IVarLabel Link { get; set; }
        public IChkBitLinkM ChkBit { get; private set; }
        public ushort Priority { get; private set; }
        public ushort Group { get; private set; }
        public ushort UserConfig { get; private set; }
        public IColorSchemeLink ColorActive { get; private set; }
        public IColorSchemeLink ColorActiveBackground { get; private set; }
        public IColorSchemeLink ColorPassive { get; private set; }
        public IColorSchemeLink ColorPassiveBackground { get; private set; }
        public IColorSchemeLink ColorQuitActive { get; private set; }
        public IColorSchemeLink ColorQuitActiveBackground { get; private set; }
        public IColorSchemeLink ColorQuitPassive { get; private set; }
        public IColorSchemeLink ColorQuitPassiveBackground { get; private set; }
        public IAnyPara Text { get; private set; }
        public IAnyPara HelpText { get; private set; }

        public IVarLabel[] MemParameter
        {
            get { return mem_parameter; }
        }

        public uint Alano
        {
            get { return alano; }
        }

        public uint Mode
        {
            get { return mode; }
        }

        public LasalAlarmConfig(ILasalProject main)
        {
            project = main;
            Label = null;
            Link = null;
            ChkBit = null;
            Priority = 0;
            Group = 0;
            UserConfig = 0;
            // Each color starts as its own empty link rather than null, and Read later replaces
            // every one with a new object.
            ColorActive = new ColorSchemeLink();
            ColorActiveBackground = new ColorSchemeLink();
            ColorPassive = new ColorSchemeLink();
            ColorPassiveBackground = new ColorSchemeLink();
            ColorQuitActive = new ColorSchemeLink();
            ColorQuitActiveBackground = new ColorSchemeLink();
            ColorQuitPassive = new ColorSchemeLink();
            ColorQuitPassiveBackground = new ColorSchemeLink();
            Text = null;
            HelpText = null;
            mem_parameter = null;
            alano = 0;
            mode = 0;
        }

        public int GetCrcOfMember()
        {
            // Follows the label string's hash, so renaming the member through SetLabelOfMember
            // changes the value.
            return Label.GetHashCode();
        }

        public string GetLabelOfMember()
        {
            return Label;
        }

        public void SetLabelOfMember(string name)
        {
            Label = name;
        }

        public void Dispose()
        {
        }

        public bool Read(LseFile file)
        {
            // When the file is already in a failed state nothing is read and the properties keep
            // their values.
            if (file.GetState())
            {
                ushort i16;
                // Count of variable labels that follow; a count of zero leaves Link unchanged.
                file.Read16(out i16);

                for (ushort y16 = 0; y16 < i16; ++y16)
                {
                    // Every label is read to keep the stream position right, but only the first
                    // becomes Link; with a count of 3 the second and third are dropped.
                    IVarLabel lbl = VarLabel.Create(file);
                    if (y16 == 0)
                        Link = lbl;
                }
                // The remaining fields follow in a fixed order, so reordering any of these reads
                // would misread every later field.
                file.Read16(out i16);
                Priority = (ushort)i16;
                ChkBit = ChkBitLinkM.Create(file);
                file.Read16(out i16);
                Group = (ushort)i16;
                file.Read16(out i16);
                UserConfig = (ushort)i16;
                // Eight RGB colors are read in turn: active, active background, passive, passive
                // background, then the four Quit variants in the same pattern.
                ColorSchemeLink color = new ColorSchemeLink(); color.ReadRGB(file);
                ColorActive = color;
                color = new ColorSchemeLink(); color.ReadRGB(file);
                ColorActiveBackground = color;
                color = new ColorSchemeLink(); color.ReadRGB(file);
                ColorPassive = color;
                color = new ColorSchemeLink(); color.ReadRGB(file);
                ColorPassiveBackground = color;
                color = new ColorSchemeLink(); color.ReadRGB(file);
                ColorQuitActive = color;
                color = new ColorSchemeLink(); color.ReadRGB(file);
                ColorQuitActiveBackground = color;
                color = new ColorSchemeLink(); color.ReadRGB(file);
                ColorQuitPassive = color;
                color = new ColorSchemeLink(); color.ReadRGB(file);
                ColorQuitPassiveBackground = color;
                Text = AnyPara.Create(file);
                HelpText = AnyPara.Create(file);
            }
            // The state is checked after reading, so a failure in any step above yields false.
            return file.GetState();
        }

        public bool PrepaireData(ILasalDataQueueReceiver reciever, uint[] mem_station, bool is_unregalram)
        {
            int i;
            // Without a receiver or a station list there is nothing to ask, so the method returns
            // false.
            if (reciever != null && mem_station != null) 
            {
                ILasalVariable link_var = project.VariableList.Get(this.Link);
                if (link_var != null)
                {
                    bool found_cnc = false;

                    // Linear search for the variable's station; with stations {3, 5} and a
                    // variable on station 5, the loop stops at index 1.
                    for (i = 0; i < mem_station.Length; i++)
                    {
                        if (link_var.Station == mem_station[i])
                        {
                            found_cnc = true;
                            break;
                        }
                    }
                    if (found_cnc)
                    {
                        SRLVarInfo vinfo;
                        link_var.GetLasalId(out vinfo);
                        // The receiver writes alano, mode and mem_parameter through out arguments,
                        // so these fields are overwritten even when it returns false.
                        if (reciever.GetAlarmConfiguration(out alano, out mode, out mem_parameter, vinfo, link_var.Station, is_unregalram)) return true;
                    }
                }
            }
            return false;
        }
    }
}
