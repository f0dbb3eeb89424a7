using System;
using System.Runtime.InteropServices;
using Evnofen.Command;
using Evnofen.Common;
using Evnofen.Project;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Mvvm;

namespace Evnofen.HardwareEditor
{
    /// <summary>
    /// Construction, drop and teardown of a group of elements: key, comment, position, size and the
    /// keys of the grouped elements come from the native visual group, which also makes the group's
    /// commands and holds its properties.
    /// </summary>
    public partial class CHwGroupPart
    {
        public unsafe CHwGroupPart(IProject* pProject, IHwVisualGroup* pVisualGroup)
        {
            m_pProject = pProject;
            m_pVisualGroup = pVisualGroup;

            bool bCreateSucceeded = false;
            try
            {
                m_pToolTip = new CHwToolTip(this);
                m_pMouseClickHandler = new CHwMouseClickHandler(this);

                if (m_pVisualGroup != null)
                {
                    Key = ToManagedString(m_pVisualGroup->GetKey());
                    Comment = ToManagedString(m_pVisualGroup->GetComment());

                    CPoint pt = new CPoint();
                    m_pVisualGroup->GetPosition(&pt);
                    SetMargin((double)pt.x, (double)pt.y);

                    CPoint size = new CPoint();
                    m_pVisualGroup->GetSize(&size);
                    Width = (double)size.x;
                    Height = (double)size.y;

                    int count = m_pVisualGroup->GetElementCount();
                    for (int i = 0; i < count; i++)
                    {
                        string strKey = ToManagedString(m_pVisualGroup->GetElementKey(i));
                        if (!string.IsNullOrEmpty(strKey))
                        {
                            AddGroupElement(strKey);
                        }
                    }
                }
                bCreateSucceeded = true;
            }
            finally { if (!bCreateSucceeded) Dispose(); }
        }

        /// <summary>
        /// Undoes the constructor: helpers disposed, bound properties and members cleared. The
        /// visual group and the project belong to the host and are only dropped.
        /// </summary>
        private void OnDestroy()
        {
            IDisposable d = m_pMouseClickHandler;
            if (d != null)
            {
                d.Dispose();
            }
            m_pMouseClickHandler = null;

            d = m_pToolTip;
            if (d != null)
            {
                d.Dispose();
            }
            m_pToolTip = null;

            Key = null;
            Comment = null;
            if (GroupedElements != null)
            {
                GroupedElements.Clear();
            }

            unsafe
            {
                m_pVisualGroup = null;
                m_pProject = null;
            }

            GC.SuppressFinalize(this);
        }

        public virtual unsafe ICmd* CreateCmd(int id)
        {
            if (m_pVisualGroup != null)
            {
                return m_pVisualGroup->CreateCmd(id);
            }
            return null;
        }

        /// <summary>
        /// The group was moved (its drop point is its own Left/Top): the new position is written to
        /// the visual group. The grouped elements report their own moves.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool Drop(ViewModelBase sender, BaseEventArgs e)
        {
            if ((m_pVisualGroup == null) || (e == null))
            {
                return false;
            }

            CPoint pt = new CPoint();
            pt.x = (int)e.CurrentPoint.X;
            pt.y = (int)e.CurrentPoint.Y;
            m_pVisualGroup->SetPosition(&pt);
            return true;
        }

        public virtual unsafe IPropertyContainer* GetPropertyContainer()
        {
            if (m_pVisualGroup != null)
            {
                return m_pVisualGroup->GetPropertyContainer();
            }
            return null;
        }

        private static unsafe string ToManagedString(ATL.AtlValue* str)
        {
            if (str == null)
            {
                return null;
            }
            return new string(Module1.GetString((ATL.ComStringBuffer*)str));
        }
    }
}
