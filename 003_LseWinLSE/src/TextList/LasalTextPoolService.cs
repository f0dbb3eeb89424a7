/*
 * Provides text, language and formatting services by forwarding each call to the project's
 * TextPool or Library. Text and language queries go to the text pool. Parameter strings, values,
 * times and dates go to the library. FormatTime and FormatDate first map their format enum to the
 * numeric code the library takes, and return null for any value they do not list.
 */
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;
using LseWin.LSE.Properties;



namespace LseWin.LSE.TextList
{
    class LasalTextPoolService : ILasalTextPoolService
    {

        private ILasalProject project;

        public LasalTextPoolService(ILasalProject main)
        {
            this.project = main;
        }

        // Get ///////////////////////////////////////////////////////////////

        public string Get(IAnyThing any)
        {
            return this.project.TextPool.Get(any);
        }



        public uint GetAmount(AnyThingIma textlist)
        {
            return this.project.TextPool.GetAmount(textlist);
        }



        public string Get(IAnyThing any, uint languageid)
        {
            // The overloads taking languageid pass that language explicitly to the pool instead of
            // leaving the choice to the pool.
            return this.project.TextPool.Get(any, languageid);
        }



        public string Get(IAnyPara anypara)
        {
            return this.project.TextPool.Get(anypara);
        }



        public string Get(IAnyPara anypara, uint languageid)
        {
            return this.project.TextPool.Get(anypara, languageid);
        }



        // LanguageID /////////////////////////////////////////////////////////


        public bool SetActualLanguage(uint languageid)
        {
            // The result comes from the pool; this service keeps no language state of its own.
            return this.project.TextPool.SetActualLanguage(languageid);
        }


        public uint GetActualLanguageID()
        {
            return this.project.TextPool.GetActualLanguageID();
        }


        public uint[] GetAllLanguageID()
        {
            return this.project.TextPool.GetAllLanguageID();
        }


        public int GetLanguageNo(uint languageid)
        {
            return this.project.TextPool.GetLanguageNo(languageid);
        }


        public ILasalLanguageInfo GetLanguageInfo(uint languageid)
        {
            return this.project.TextPool.GetLanguageInfo(languageid);
        }




        // Format string of type printf "%s, %d , %f" //////////////////////////////


        public string FormatParameterString(string src, IVarLabel[] vl, double[] parameter)
        {
            return this.project.Library.FormatParameterString(src, vl, parameter);
        }


        public string FormatParameterString(string src, IVarLabel[] vl, double[] parameter, uint xindex_varno)
        {
            // Same as the overload above, with xindex_varno passed on as an extra argument.
            return this.project.Library.FormatParameterString(src, vl, parameter, xindex_varno);
        }



        


        // Format time of varaiable in LIB  private char* GetTime(uint Zahl,CVariableInfo *pVI)//Zeitformat wandeln und für Bildausgabe vorbereiten
        public string FormatTime(uint lasaltime, TimeFormat format)
        {
            // TimeFormat A, B and C map to codes 0, 1 and 2. Any other enum value gives null
            // instead of a fallback format.
            switch (format)
            {
                case TimeFormat.A:          //format = 0
                    return this.project.Library.FormatTime(lasaltime, 0);

                case TimeFormat.B:          //format = 1
                    return this.project.Library.FormatTime(lasaltime, 1);

                case TimeFormat.C:          //format = 2
                    return this.project.Library.FormatTime(lasaltime, 2);

                default:
                    return null;
            }

        } //FormatTime()



        // Date and time in LIB  private char* GetDate(uint Zahl,CVariableInfo *pVI)
        public string FormatDate(uint lasaldate, DateFormat format)
        {
            // The enum is switched as a uint, so codes 0 to 8 pass to the library unchanged, each
            // laid out as its comment shows. Any other code returns null.
            switch ((uint)format)
            {
                case 0:     //DD.MM.YYYY
                    return this.project.Library.FormatDate(lasaldate, 0);

                case 1:     //DD/MM/YYYY
                    return this.project.Library.FormatDate(lasaldate, 1);

                case 4:     //DD/MM/YY
                    return this.project.Library.FormatDate(lasaldate, 4);

                case 2:     //MM/DD/YYYY
                    return this.project.Library.FormatDate(lasaldate, 2);

                case 3:     //MM/DD/YY
                    return this.project.Library.FormatDate(lasaldate, 3);

                case 5:     //MM.DD.YYYY
                    return this.project.Library.FormatDate(lasaldate, 5);

                case 6:     //MM.DD.YY
                    return this.project.Library.FormatDate(lasaldate, 6);

                case 7:     //YYYY-MM-DD
                    return this.project.Library.FormatDate(lasaldate, 7);

                case 8:     //YYYY/MM/DD
                    return this.project.Library.FormatDate(lasaldate, 8);

                default:
                    return null;
            }
        }



        //Trennt Werteziffern von Zehnerpotenzen       //--> IVarLabel 
        //Formatiert Zahl in Ausgabestring:
        //direct from LseWinUnit Maks_Double_to_TextBox 
        public string FormatValue(double value, uint digits, uint dezpoint, bool leadingzero, bool fixdecimalpoint)
        {
            // All formatting options are passed to the library unchanged.
            return this.project.Library.FormatValue(value, digits, dezpoint, leadingzero, fixdecimalpoint);
        } //FormatValue()



        //with format and units  ->  used by objects value, stroke, force,...   (pvalue.cs   FormatText)
        //Format double value on display according to ilasalVarLabel
        public string FormatValue(double binvalue, IVarLabel vl)
        {
            return project.Library.FormatValue(binvalue, vl);
        } //FormatValue


        //Format double value of variable on display according to ilasalVarLabel
        public string FormatValue(IVarLabel vl, bool add_to_reflist)
        {
            // The library reads the value through the label; add_to_reflist is passed through as
            // given.
            return project.Library.FormatValue(vl, add_to_reflist);
        }
    } //class LasalTextPoolService

} //namespace
