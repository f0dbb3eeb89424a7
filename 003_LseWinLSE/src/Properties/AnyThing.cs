using System;
using System.Diagnostics.CodeAnalysis;
using LseWin.LSE.Miscellaneous;
using LseWin.LSE.Project;
using OnlineEvnofen;

namespace LseWin.LSE.Properties
{
    public class AnyThing : IAnyThing
	{
		public AnyThingIma Ima { get; set; }
		public uint Value { get; set; }
		/// <summary>
		/// Defines the default value of the index. Should be 4 bytes.
		/// </summary>
		public const uint DefaultIndex = uint.MaxValue;

		#region Constructor

		/// <summary>
		/// Default constructor AnyThingIma defaults to 0, Index defaults to DefaultIndex
		/// </summary>
		public AnyThing()
		{
			Init();
		}

		/// <summary>
		/// Argumented constructor
		/// </summary>
		/// <param name="ima">Symbol of AnyThingIma</param>
		/// <param name="value">Index</param>
		public AnyThing(AnyThingIma ima, uint value)
		{
            Ima = ima;
			Value = value;
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="src">The AnyThing to copy</param>
		protected AnyThing(IAnyThing src)
		{
			Ima = src.Ima;
			Value = src.Value;
		}

		#endregion
		public virtual IAnyThing DeepCopy()
		{
			// This uses the protected copy constructor, so a derived type must override it to keep
			// its own type in the copy.
			return new AnyThing(this);
		}
		/// <summary>
		/// Initialize the instance. AnyThingIma defaults to 0, Index defaults to DefaultIndex
		/// </summary>
		private void Init()
		{
			Ima = AnyThingIma.UNKNOWN;
			Value = DefaultIndex;
		}

		/// <summary>
		/// Reads two words from the open file and fills the members. Reads state first
		/// and an index secondly.
		/// </summary>
		/// <param name="file">An open file</param>
		/// <returns>Returns true if successfully read.</returns>
		/// <remarks>The order of reading is important!</remarks>
		public bool Read_PROJECTENTRY(LseFile file)
		{
			ushort state;
			if (file.Read16(out state))
			{
				// Unmapped codes, including 0, give UNKNOWN, yet the index is still read and
				// true is returned, so the file stays aligned for the next entry.
				switch (state)
				{
					case 1:
						Ima = AnyThingIma.CLASS;
						break;
					case 2:
						Ima = AnyThingIma.LINK;
						break;
					case 3:
						Ima = AnyThingIma.IMA_OBJECT;
						break;
					case 4:
						Ima = AnyThingIma.CLASSIN;
						break;
					case 5:
						Ima = AnyThingIma.VARPAR;
						break;
					case 6:
						Ima = AnyThingIma.EVE_PAR;
						break;
					case 7:
						Ima = AnyThingIma.CLASSTRIG;
						break;
					case 8:
						Ima = AnyThingIma.VARTRIG;
						break;
					case 9:
						Ima = AnyThingIma.EVENTTRIG;
						break;
					case 10:
						Ima = AnyThingIma.CLASSOUT;
						break;
					case 11:
						Ima = AnyThingIma.CLASST;
						break;
					case 12:
						Ima = AnyThingIma.CLASSTT;
						break;
					case 13:
						Ima = AnyThingIma.CLASSDT;
						break;
					case 14:
						Ima = AnyThingIma.CLASSST;
						break;
					case 15:
						Ima = AnyThingIma.CLASSTST;
						break;
					case 16:
						Ima = AnyThingIma.CLASSDST;
						break;
					case 17:
						Ima = AnyThingIma.CLASSPT;
						break;
					case 18:
						Ima = AnyThingIma.CLASSPST;
						break;
					case 19:
						Ima = AnyThingIma.CLASSDP;
						break;
					case 20:
						Ima = AnyThingIma.EVENTST;
						break;
					case 21:
						Ima = AnyThingIma.VARST;
						break;
					case 22:
						Ima = AnyThingIma.COND;
						break;
					case 23:
						Ima = AnyThingIma.EVEOCC;
						break;
					case 24:
						Ima = AnyThingIma.CLASSLIN;
						break;
					case 25:
						Ima = AnyThingIma.CLASSTLIN;
						break;
					case 26:
						Ima = AnyThingIma.CONDIT;
						break;
					default:
						Ima = AnyThingIma.UNKNOWN;
						break;
				}
				// now fill the Index
				if (file.Read16(out state))
				{
					// The stored index is 16 bits wide, so its unset marker 65535 is widened to
					// DefaultIndex; without this, 65535 would look like a real index.
					Value = state;
					if (state == ushort.MaxValue)
					{
						Value = DefaultIndex;
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Helper, fills the members with <param name="state"></param> and <param name="val"></param>
		/// </summary>
		/// <param name="state">AnyThingIma symbol as ushort</param>
		/// <param name="val">Index</param>
		public void MakeOutOfAnything(ushort state, uint val)
		{
			// Value is set first because every branch that calls Init resets it to DefaultIndex,
			// which discards val for those states.
			Value = val;
			switch (state)
			{
				case 0: // tagIMA_Any
					Init();
					break;
				case 1: // tagIMA_Type
					Init();
					// entspricht POC_PTYPE_DEFAULT
					break;
				case 2:	// Output
					Ima = AnyThingIma.O_OUTPUT;
					break;
				case 3:	// Input
					Ima = AnyThingIma.O_INPUT;
					break;
				case 4:	// dynamischer Parameter
					Ima = AnyThingIma.O_DYNPAR;
					break;
				case 5:	// variable parameter
					Ima = AnyThingIma.O_VARPAR;
					break;
				case 6:	// variable status
					Ima = AnyThingIma.O_VARST;
					break;
				case 7:	// const parameter
					Ima = AnyThingIma.O_CONPAR;
					break;
				case 8:	// input trigger
					Ima = AnyThingIma.O_INTRIG;
					break;
				case 9:	// event trigger
					Ima = AnyThingIma.O_EVTRIG;
					break;
				case 10:	// io
					Ima = AnyThingIma.O_IO;
					break;
				case 11:	// class
					Ima = AnyThingIma.O_CLASS;
					break;
				case 12: // task
					Ima = AnyThingIma.TASK;
					break;
				case 13: // PC harware unit
					Ima = AnyThingIma.O_HWUNIT;
					break;
				case 14:
					Init();
					// subloader
					if (val == 254)
					{
						Ima = AnyThingIma.SUBLOADER;
						// This is one below DefaultIndex, so a subloader reference is never taken
						// for an unset index. Any val other than 254 leaves state 14 as UNKNOWN.
						Value = uint.MaxValue - 1;
					}
					break;
				case 15:
					Ima = AnyThingIma.O_COND;
					break;
				case 16:
					Init();
					break;
				case 17:
					Init();
					break;
				case 999:
					Init();
					break;
				case 1001:
					Ima = AnyThingIma.EVE_OCC;
					break;
				default:
					if (state >= 1000)
					{
                        // invalid value == 65535
                        if (val != ushort.MaxValue)
                        {
                            // The offset is taken from 1000, e.g. state 1003 gives BASICTABLES +
                            // 3. State 1001 never reaches here because its own case handles it.
                            Ima = (AnyThingIma)((int)AnyThingIma.BASICTABLES + (state - 1000));
                        }
                        else
                        {
                            Init();
                        }
					}
					else
					{
						// all others?
						Init();
					}
					break;
            }
        }

		/// <summary>
		/// Status method, returns true, if the every member has a plausible value.
		/// </summary>
		/// <returns></returns>
		public bool IsValid()
		{
			if (Ima != AnyThingIma.UNKNOWN)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Fills two booleans from our members.
		/// </summary>
		/// <param name="visible">True to set the invisible flag.</param>
		/// <param name="writeprotected">True to set the write protect flag.</param>
		/// <param name="main"></param>
		public void GetStateFlags(out bool visible, out bool writeprotected, ILasalProject main)
		{
			switch (Ima)
			{
				case AnyThingIma.O_VAR:
				case AnyThingIma.O_EVTRIG:
				case AnyThingIma.O_VARPAR:
				case AnyThingIma.O_VARST:
				case AnyThingIma.O_CONPAR:
				case AnyThingIma.O_INTRIG:
				case AnyThingIma.O_CLASS:
					{
						// Without a project, variable-backed kinds are reported as hidden and
						// write protected.
						if (main != null)
						{
							main.VariableList.GetStateFlags(out visible, out writeprotected, Value);
						}
						else
						{
							visible = false;
							writeprotected = true;
						}
					}
					break;
				case AnyThingIma.O_OUTPUT:
				case AnyThingIma.O_DYNPAR:
				// All remaining kinds are always visible and always write protected.
				default:
					{
						visible = true;
						writeprotected = true;
					}
					break;
			}
		}

		public bool IsVisible(ILasalProject main)
		{
			bool vis, wp;
			GetStateFlags(out vis, out wp, main);
			return vis;
		}

		/// <summary>
		/// For sort order
		/// </summary>
		/// <param name="p2"></param>
		/// <returns></returns>
		public int CompareTo(IAnyThing p2)
		{
			// Equal kinds are ordered by Value. UNKNOWN always sorts last, whatever its enum
			// value, and other kinds follow enum order.
			if (Ima == p2.Ima)
				if (Value == p2.Value) return 0;
				else if (Value < p2.Value) return -1; else return 1;
			else
				if (Ima == AnyThingIma.UNKNOWN) return 1;
				else if (p2.Ima == AnyThingIma.UNKNOWN) return -1;
				else if (Ima < p2.Ima) return -1;
				else return 1;
		}

		/// <summary>
		/// Transforms the next to member Ima and Index, returns the value as an AnyThing.
		/// </summary>
		/// <param name="file">Open file in read mode.</param>
		/// <returns></returns>
		public static IAnyThing Create(LseFile file)
		{
			ushort state;
			uint val;

			if (Read(out state, out val, file))
			{
				AnyThing dest = new AnyThing();
				dest.MakeOutOfAnything(state, val);
				// Entries whose kind stays UNKNOWN give null, so callers must expect null as well
				// as a failed read.
				if (dest.IsValid())
				{
					return dest;
				}
				// else ignore this entry
			}
			return null;
		}

		/// <summary>
		/// Read the Ima member, then the Value member.
		/// </summary>
		/// <param name="state">Out Ima.</param>
		/// <param name="val">Out Value.</param>
		/// <param name="file">Open file in read mode.</param>
        public static bool Read(out ushort state, out uint val, LseFile file)
        {
            // Read32 is only attempted after Read16 succeeds. State 0 and an index equal to
            // DefaultIndex count as failure, and both outputs are then zeroed.
            if (file.Read16(out state) && file.Read32(out val) && state > 0 && val != DefaultIndex)
            {
                return true;
            }
            val = 0;
            state = 0;
            return false;
        }

		public bool Overload(uint loader, ILasalProject main)
		{
			// Only these kinds are remapped, and main must not be null for them. Other kinds
			// return false with Value unchanged.
			if (Ima == AnyThingIma.O_CLASS || Ima == AnyThingIma.CLASST
				|| Ima == AnyThingIma.CONDIT || Ima == AnyThingIma.O_VARST
				|| Ima == AnyThingIma.O_DYNPAR || Ima == AnyThingIma.O_VARPAR
				|| Ima == AnyThingIma.O_INPUT || Ima == AnyThingIma.O_OUTPUT)
			{
				// A property cannot be passed by ref, so the index goes through a local and is
				// written back.
				var i = Value;
				var ret = main.VariableList.Overload(ref i, loader);
				Value = i;
				return ret;
			}
			return false;
		}

        public override string ToString()
        {
            // This gives, for example, "CLASS_5", or "CLASS_----" when the index is unset.
            return Ima + "_" + (Value == DefaultIndex ? "----" : Value.ToString());
        }
    }
}
