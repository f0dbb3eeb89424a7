/*
 * Holds one host name label that is stored as a data contract and can be read from an LSE file as
 * a single ASCII string.
 */
using System.Runtime.Serialization;

using LseWin.LSE.Miscellaneous;

namespace LseWin.LSE.HostNames
{
  [DataContract (IsReference = true)]
  public class LasalHostName : ILasalHostName
  {
    [DataMember]
    public string label { get; set; }

    public int GetCrcOfMember ()
    {
      // A string hash, not a file CRC; a null label makes this throw.
      return label.GetHashCode ();
    }

    public string GetLabelOfMember ()
    {
      return label;
    }

    public void SetLabelOfMember (string name)
    {
      label = name;
    }

    public void Dispose ()
    {
    }

    private bool Read (LseFile file)
    {
      bool retval = file.ReadASCII (out string name);
      label = name;
      return retval;
    }

    public static LasalHostName Create (LseFile file)
    {
      // A file already in a bad state, or a failed read, sets FileSyntaxError and yields null.
      if (file.GetState ())
      {
        LasalHostName host = new LasalHostName ();
        if (host.Read (file))
        {
          return host;
        }
      }
      file.SetError (LseFile.ErrorState.FileSyntaxError);
      return null;
    }
  }
}
