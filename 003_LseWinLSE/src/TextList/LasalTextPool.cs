/*
 * Holds the project's languages and returns texts for them. LoadLanguageTxt reads a list file,
 * turns each line's first number into a LasalLanguage and keeps them in memLanguage, whose array
 * index is the language index used internally. Language ids from callers are turned into indexes
 * through MakeIndexFromId. The current index lives in a project variable when one is configured,
 * otherwise in act_language_idx. Text lookup resolves label kinds through the variable list and
 * reads other texts from the language's file, loading it on first use.
 */
#define LASALSHAREDLIB

using System;
using LseWin.LSE.ILasalUI;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Properties;
using LseWin.LSE.Schemes;

namespace LseWin.LSE.TextList {

#region classLasalTextPool
    /// <summary>
    /// class LasalTextPool
    /// </summary>
    public class LasalTextPool : IDisposable, ILasalTextPool {

        #region variables

        private Project.ILasalProject project;
        
        private UInt32 act_language_idx;
        
        /// <summary>
        /// Index in this array is the language index; the language id is stored in each entry.
        /// </summary>
        private LasalLanguage[] memLanguage;

        #endregion

        #region properties

        public UInt32 ActualLanguageIndex {
            // When a language variable is configured its value wins over the stored field, and a
            // failed read gives index 0; without one the stored field is returned.
            get {
                double value = act_language_idx;
                IVarLabel vl = project.UserConfig.Language;
                if (vl != null) {
                    if (!project.VariableList.GetValue(out value, vl, true, false)) {
                        value = 0;
                    }
                }
                return (UInt32)value;
            }
            private set {
                // The field and the configured variable are both set, so the getter gives the same
                // index either way.
                act_language_idx = value;
                IVarLabel vl = project.UserConfig.Language;
                if (vl != null) {
                    project.VariableList.SetValue(vl, value);
                }
            }
        }

        #endregion

        #region konstruktor
        public LasalTextPool(Project.ILasalProject main) {
            project = main;
            memLanguage = null;
            act_language_idx = 0;
        }
        #endregion

        #region functions

        /// <summary>
        /// Disposes each language and drops the array, so after this every lookup acts as if no
        /// languages were loaded.
        /// </summary>
        public void Dispose() {
            if (memLanguage != null) {
                for (int i = 0; i < memLanguage.Length; i++) {
                    if (memLanguage[i] != null) {
                        memLanguage[i].Dispose();
                        memLanguage[i] = null;
                    }
                }
                memLanguage = null;
            }
        }


        /// <summary>
        /// Parses the first run of decimal digits and ignores anything before it: "L049 text" gives
        /// 49, and a line with no digits gives 0.
        /// </summary>
        private UInt32 MakeNo(byte[] src)
        {
            bool hasdigits = false;
            UInt32 value = 0;
            if (src != null) {
                for (UInt32 i = 0; i < src.Length; i++) {
                    byte b = src[i];
                    if (b >= '0' && b <= '9') {
                        value = value*10+b-'0';
                        hasdigits = true;
                    } else if (hasdigits) {
                        break;
                    }
                }
            }
            return value;
        }
        
        public bool LoadLanguageTxt(ref UInt32 filecrc, string dpne) {
            bool success = false;
            // The scratch array holds at most 512 languages; it is copied below into an array of
            // the exact count.
            LasalLanguage[] lngs = new LasalLanguage[512];
            int no = 0;
            LseFile file = new LseFile(project);
            // Old languages are released before the file is opened, so a failed open leaves an
            // empty language list.
            Dispose();
            if (file.OpenStandard(dpne)) {
                filecrc = file.LseCrc32;
                byte[] seg;
                while (file.ReadCRLF(out seg)) {
                    UInt32 val = MakeNo(seg);
                    // Lines with no number, or with the number 0, are skipped.
                    if (val != 0) {
                        LasalLanguage lng = new LasalLanguage(project, val);
                        // Only the language info is read here; the text file itself is read later
                        // through ReadFile.
                        lng.ReadInfo();
                        lngs[no++]=lng;
                    }
                }
                success = file.GetState();
            }
            // The file is closed even when it could not be opened.
            file.Close();
            
            // reduce size
            memLanguage = new LasalLanguage[no];
            for (int i = 0; i < no; i++) {
                memLanguage[i] = lngs[i];
            }
            
            return success;
        }


        private bool ReadLanguageByNo(UInt32 lngno) {
            bool success = false;
            if (memLanguage != null && lngno < memLanguage.Length) {
                success = memLanguage[lngno].ReadFile();
            }
            return success;
        }


        /// <summary>
        /// Linear search over the languages; UInt32.MaxValue means the id was not found and fails
        /// every later range check.
        /// </summary>
        private UInt32 MakeIndexFromId(UInt32 languageid) {
            if (memLanguage != null) {
                for (UInt32 n = 0; n < memLanguage.Length; n++) {
                    LasalLanguage lng = memLanguage[n];
                    if (lng != null && lng.LanguageId == languageid) {
                        return n;
                    }
                }
            }
            return UInt32.MaxValue;
        }
        
        public bool ReadLanguage(UInt32 languageid) {
            if (memLanguage != null) {
                UInt32 lngno = MakeIndexFromId(languageid);
                if (lngno < memLanguage.Length) {
                    return ReadLanguageByNo(lngno);
                }
            }
            return false;
        }
        
        
        /// <summary>
        /// Builds one scheme line per font scheme of the language, each pairing an indexed label
        /// for this language index with that scheme number, and merges them into the project's font
        /// schemes.
        /// </summary>
        private bool CorrectFontScheme(UInt32 languageindex) {
            if (memLanguage != null && languageindex < memLanguage.Length) {
                ILasalLanguageInfo info = memLanguage[languageindex].LanguageInfo;
                if (info != null) {
                    UInt32[] schemes = info.FontSchemeInfo;
                    if (schemes != null && schemes.Length > 0) {
                        ILasalSchemeList project_schemes = project.FontScheme;
                        if (project_schemes != null) {
                            LasalSchemeLine[] lines = new LasalSchemeLine[schemes.Length];
                            for (UInt32 n = 0; n < schemes.Length; n++) {
                                double lngno = languageindex;
                                UInt32 schemeno = schemes[n];
                                AnyThing dst = new AnyThing(AnyThingIma.CONST_VALUE, schemeno);
                                lines[n] = new LasalSchemeLine(new VarLabel(VarLabelIma.INDEXED, lngno), MathOperator.MOV, dst);
                            }
                            return project_schemes.XChangeOrAddToAll(lines);
                        }
                    }
                }
            }
            return false;
        }


        public bool SetActualLanguage(UInt32 languageid) {
            if (memLanguage != null) {
                UInt32 lngno = MakeIndexFromId(languageid);
                // An unknown id becomes UInt32.MaxValue, so ReadLanguageByNo fails and the current
                // language stays unchanged.
                if (lngno >= memLanguage.Length) {
                    lngno = UInt32.MaxValue;
                }
                if (ReadLanguageByNo(lngno)) {
                    // The index is set only after the language file was read, followed by the font
                    // scheme update and a data change flag for the variable list.
                    ActualLanguageIndex = lngno;
                    CorrectFontScheme(lngno);
                    project.VariableList.DataChanged = true;
                    return true;
                }
            }
            return false;
        }
        

        private string GetByLanguageNo(IAnyThing any, UInt32 lngno) {
            if (memLanguage != null && lngno < memLanguage.Length) {
                LasalLanguage lng = memLanguage[lngno];
                if (lng != null) {
                    return lng.Get(any);
                }
            }
            return null;
        }
        

        private string GetByLanguageIndex(IAnyThing any, UInt32 index) {
            string ret = null;

            if (any != null) {
                // Label kinds are answered by the variable list and need no language file; all
                // other kinds read the text from the current language.
                switch (any.Ima) {
                case AnyThingIma.BIT_LABEL:
                    ret = project.VariableList.GetServerText(any.Value, 1);
                    break;
                case AnyThingIma.ALLBIT_LABEL:
                    ret = project.VariableList.GetServerText(any.Value, 111);
                    break;
                case AnyThingIma.LONG_LABEL:
                    ret = project.VariableList.GetServerText(any.Value, 2);
                    break;
                case AnyThingIma.OBJTEXT_LABEL:
                    ret = project.VariableList.GetServerText(any.Value, 3);
                    break;
                case AnyThingIma.DATATEXT_LABEL:
                    ret = project.VariableList.GetServerText(any.Value, 4);
                    break;
                case AnyThingIma.UNIT_LABEL:
                    ret = project.VariableList.GetUnitText(any.Value);
                    break;
                case AnyThingIma.VAR_LABEL:
                    if (!project.VariableList.GetLabel(out ret, any.Value)) {
                        ret = null;
                    }
                    break;
                default:
                    if (memLanguage != null && index < memLanguage.Length) {
                        // The language file is read on first use, so a text can be returned even
                        // if SetActualLanguage was never called.
                        if (!memLanguage[index].IsAlreadyLoaded()) {
                            memLanguage[index].ReadFile();
                        }
                        ret = GetByLanguageNo(any, index);
                    }
                    break;
                }
            }
            return ret;
        }
        
        
        /// <summary>
        /// Works like GetByLanguageIndex but takes a language id, passes it to the variable list
        /// for server and unit texts, and turns it into an index for file texts.
        /// </summary>
        private string GetByLanguageID(IAnyThing any, UInt32 languageid) {
            string ret = null;
            if (any != null) {
                switch (any.Ima) {
                case AnyThingIma.BIT_LABEL:
                    ret = project.VariableList.GetServerText(any.Value, 1, languageid);
                    break;
                case AnyThingIma.LONG_LABEL:
                    ret = project.VariableList.GetServerText(any.Value, 2, languageid);
                    break;
                case AnyThingIma.OBJTEXT_LABEL:
                    ret = project.VariableList.GetServerText(any.Value, 3, languageid);
                    break;
                case AnyThingIma.DATATEXT_LABEL:
                    ret = project.VariableList.GetServerText(any.Value, 4, languageid);
                    break;
                case AnyThingIma.UNIT_LABEL:
                    ret = project.VariableList.GetUnitText(any.Value, languageid);
                    break;
                case AnyThingIma.VAR_LABEL:
                    if (!project.VariableList.GetLabel(out ret, any.Value)) {
                        ret = null;
                    }
                    break;
                default:
                    if (memLanguage != null) {
                        UInt32 lngno = MakeIndexFromId(languageid);
                        if (lngno < memLanguage.Length) {
                            if (!memLanguage[lngno].IsAlreadyLoaded()) {
                                memLanguage[lngno].ReadFile();
                            }
                            ret = GetByLanguageNo(any, lngno);
                        }
                    }
                    break;
                }
            }
            return ret;
        }
        
        public string Get(IAnyThing any, UInt32 languageid) {
            return GetByLanguageID(any, languageid);
        }
        

        public string Get(IAnyThing any) {
            return GetByLanguageIndex(any, ActualLanguageIndex);
        }
        
        
        public string Get(IAnyPara anypara, UInt32 languageid) {
            // The parameter text is formatted only when a text was found and a memory label is
            // attached.
            string ret = Get((IAnyThing)anypara, languageid);
            if (ret != null && anypara.MemVarlabel != null) {
                ret = project.Library.FormatParameterString(ret, anypara.MemVarlabel, languageid);
            }
            return ret;
        }
        

        public string Get(IAnyPara anypara) {
            string ret = Get((IAnyThing)anypara);
            if (ret != null) {
                // adr is the label value for the four server text kinds and UInt32.MaxValue for
                // all others, so formatting runs only with a label address or a memory label.
                UInt32 adr = (anypara.Ima == AnyThingIma.BIT_LABEL ||
                              anypara.Ima == AnyThingIma.LONG_LABEL ||
                              anypara.Ima == AnyThingIma.OBJTEXT_LABEL ||
                              anypara.Ima == AnyThingIma.DATATEXT_LABEL) ? anypara.Value : UInt32.MaxValue;
                if (anypara.MemVarlabel != null || adr != UInt32.MaxValue) {
                    ret = project.Library.FormatParameterString(ret, anypara.MemVarlabel, null, adr);
                }
            }
            return ret;
        }


        /// <summary>
        /// Returns 0 when no languages are loaded or the current index is out of range.
        /// </summary>
        public UInt32 GetActualLanguageID() {
            if (memLanguage != null) {
                UInt32 lngno = ActualLanguageIndex;
                if (lngno < memLanguage.Length) {
                    return memLanguage[lngno].LanguageId;
                }
            }
            return 0;
        }


        public UInt32[] GetAllLanguageID() {
            if (memLanguage != null) {
                UInt32[] ret = new UInt32[memLanguage.Length];
                for (int n = 0; n < memLanguage.Length; n++) {
                    ret[n] = memLanguage[n].LanguageId;
                }
                return ret;
            }
            return null;
        }


        /// <summary>
        /// Returns the language index for an id, or -1 when the id is not loaded.
        /// </summary>
        public int GetLanguageNo(UInt32 languageid) {
            if (memLanguage != null) {
                UInt32 lngno = MakeIndexFromId(languageid);
                if (lngno < memLanguage.Length) {
                    return (int)lngno;
                }
            }
            return -1;
        }
        

        public ILasalLanguageInfo GetLanguageInfo(UInt32 languageid) {
            if (memLanguage != null) {
                UInt32 lngno = MakeIndexFromId(languageid);
                if (lngno < memLanguage.Length) {
                    return memLanguage[lngno].LanguageInfo;
                }
            }
            return null;
        }
        

        public void OnInitialized() {
            // Reads the text file of the current language; an index out of range is ignored.
            ReadLanguageByNo(ActualLanguageIndex);
        }
        

        /// <summary>
        /// Counts entries of the given text list in the current language; 0 when no language
        /// applies.
        /// </summary>
        public UInt32 GetAmount(AnyThingIma textlist) {
            if (memLanguage != null) {
                UInt32 lngno = ActualLanguageIndex;
                if (lngno < memLanguage.Length) {
                    return memLanguage[lngno].GetAmount(textlist);
                }
            }
            return 0;
        }
   
        #endregion
    }
#endregion
}
