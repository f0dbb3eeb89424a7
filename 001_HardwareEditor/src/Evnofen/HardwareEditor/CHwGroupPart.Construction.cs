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
                    Key = Module1.ToManagedString(m_pVisualGroup->GetKey());
                    Comment = Module1.ToManagedString(m_pVisualGroup->GetComment());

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
                        string strKey = Module1.ToManagedString(m_pVisualGroup->GetElementKey(i));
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
        /// As DropLike: handed to the parent, which a group does not have.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Drop(ViewModelBase sender, BaseEventArgs e)
        {
            if (GetParent() != null)
                return GetParent().Drop(sender, e);

            return false;
        }

        public virtual unsafe IPropertyContainer* GetPropertyContainer()
        {
            if (m_pVisualGroup != null)
            {
                return m_pVisualGroup->GetPropertyContainer();
            }
            return null;
        }
    }
}
