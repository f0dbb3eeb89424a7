/*
 * Holds the themes of a project, loaded from an LSE file. ReadFile opens the file, reports its
 * CRC, reads a count-prefixed array of themes and their label list, appends five predefined themes
 * with ids 0 to 4, and then calls MakeTable, or disposes the list if reading failed. GetByCrc
 * finds a theme by its Id and, for ids 1 to 4 with a thick enough frame, returns an adjusted copy
 * instead of the stored one.
 */
using System;

using LseWin.LSE.Project;
using LseWin.LSE.Miscellaneous;

namespace LseWin.LSE.Themes
{
    internal class LasalThemeList : ArbitraryList, ILasalThemeList
    {
        internal LasalThemeList(ILasalProject main) : base(main)
        {
        }

        /////////////////////////////////////////////////////////////////////////////////
        private bool Read(LseFile file)
        {
            ushort amount;
            if (file.Read16(out amount))
            {
                // Replaces any earlier elements; a count of 0 gives an empty array before the
                // predefined themes are added.
                mem_element = new ILasalTheme[amount];
                for (ushort i = 0; i < amount; i++)
                {
                    LasalTheme theme = new LasalTheme();
                    // The result of each theme read is not checked; a failure shows only through
                    // file.GetState at the end.
                    theme.Read(file);
                    mem_element[i] = theme;
                }
                ReadLabelList(file);

                // AUSNERZUNG (da die Referenznummern der 3D-Themes nicht mit den LasalThemeIds
                // ueberreinstimmen stimmen wir die Referenznummern an die des NoFrame-Themes an:
                this.Add(new LasalTheme(0, "@NoFrame"));
                this.Add(new LasalTheme(1, "@3D"));
                this.Add(new LasalTheme(2, "@Edge"));
                this.Add(new LasalTheme(3, "@Overlapped"));
                this.Add(new LasalTheme(4, "@Single"));
            }
            return file.GetState();
        }

        /////////////////////////////////////////////////////////////////////////////////
        public bool ReadFile(ref uint filecrc, string dpne)
        {
            LseFile file = new LseFile(project);
            file.OpenLse(dpne);
            // The CRC is taken straight after opening and is passed back even when reading later
            // fails.
            filecrc = file.LseCrc32;
            bool result = this.Read(file);
            file.Close();
            if (result)
            {
                this.MakeTable();
                return true;
            }
            else
            {
                // On failure the list disposes itself and reports false.
                this.Dispose();
                return false;
            }
        }

        /////////////////////////////////////////////////////////////////////////////////
        public ILasalTheme GetByCrc(uint crc, uint frame_thickness)
        {
            if (mem_element != null)
            {
                for (int i = 0; i < mem_element.Length; i++)
                {
                    ILasalTheme theme = mem_element[i] as ILasalTheme;
                    // crc is matched against theme.Id and the first match in array order wins;
                    // null is returned for no match or an unloaded list.
                    if ((theme != null) && (crc == theme.Id))
                    {
                        // Any stored LasalTheme qualifies, whether read from the file or added as
                        // predefined; only items of another type are returned exactly as stored.
                        if (theme is LasalTheme) //We can only adjust our 'own' themes, never the external/predefined.
                        {
                            switch (crc)
                            {
                                // Thickness needed for a copy: above 1 for ids 1 and 2, above 2
                                // for 3, above 3 for 4. For example id 3 with thickness 2 returns
                                // the stored theme, with thickness 3 a new LasalTheme built with
                                // that thickness; id 0 is never adjusted.
                                case 1:
                                case 2: //3D and Edge uses the same border thickness
                                    if (frame_thickness > 1) { return new LasalTheme(theme as LasalTheme, frame_thickness); }
                                    break;
                                case 3: //Overlapped
                                    if (frame_thickness > 2) { return new LasalTheme(theme as LasalTheme, frame_thickness); }
                                    break;
                                case 4: //Ad Hoc/Single
                                    if (frame_thickness > 3) { return new LasalTheme(theme as LasalTheme, frame_thickness); }
                                    break;
                            } //switch
                        } //if it's LasalTheme
                        return theme;
                    }
                }
            }
            return null;
        }
    } //class LasalThemeList
}
