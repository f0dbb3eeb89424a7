/*
 * Holds one shared CVisualObjComMgr, created at type initialization, for global use.
 */
using CSharp = System.Runtime.CompilerServices.IsConst;
using Evnofen.VisualObjects;

namespace Evnofen.VisualObjView
{
	class Globals
	{
		public static readonly CVisualObjComMgr s_VOVManager = new CVisualObjComMgr();
	}
}
