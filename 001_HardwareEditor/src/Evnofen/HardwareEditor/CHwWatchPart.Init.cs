using System;
using System.Runtime.InteropServices;
using WpfHardwareEditor.ViewModels.Elements;
using WpfMvvmCore.Interaction;
using WpfMvvmCore.Mvvm;
using Evnofen.Common;
using Evnofen.Project;
using CMD = Evnofen.Command;

namespace Evnofen.HardwareEditor
{
    /**
     * @brief   Class CHwWatchPart: a row of a detail view showing one IO entry's channel value.
     *
     *          The row is a label (the entry's name) and a value text. The native watch part asks for
     *          the channel through NotifyGetChannel and reports each value, and whether it may be
     *          written, through NotifyWatchChanged; an entered value is written to the channel.
     */
    public partial class CHwWatchPart
    {
        /**
         * @brief   Creates the label and the value text, takes channel, object info and name from the
         *          IO entry, then the native watch part.
         */
        unsafe private void Init()
        {
            m_pLabelName = new ElementSimpleLabel();
            m_pWatchValue = new ElementText();
            // Removed again in DisposeManagedObjects.
            m_pWatchValue.OnTextCompleteAction += new BaseEventHandler(OnTextCompleteAction);

            ContainerItems.Add(m_pLabelName);
            ContainerItems.Add(m_pWatchValue);

            if (m_pEntry != null)
            {
                m_pChannel = m_pEntry->GetChannel();
                m_pHwObjInfo = m_pEntry->GetObjectInfo();

                ATL.AtlValue* pName = m_pEntry->GetName();
                if (pName != null)
                {
                    SetLabelName(pName);
                }
            }

            // Read-only until the host reports a value that may be written.
            m_pWatchValue.IsReadOnly = true;

            m_pNativePart = Module1.CreateWatchNativePart(this);
        }

        /**
         * @brief   The user completed an entry in the value text: the new value is written to the
         *          channel. The text itself changes when the host reports the value back.
         */
        unsafe private void OnTextCompleteAction(ViewModelBase sender, BaseEventArgs e)
        {
            if ((e == null) || (m_pWatchValue == null) || m_pWatchValue.IsReadOnly)
            {
                return;
            }

            string strValue = e.CurrentValue as string;
            if ((strValue != null) && (m_pChannel != null))
            {
                m_pChannel->WriteValue(strValue);
            }
        }

        #region IHwWatchPart implementation

        /**
         * @brief   The host reports the channel's value and whether it may be written.
         *
         * @param   rstrNewValue    The value as text.
         * @param   bReadOnly       true if the value cannot be written.
         */
        public virtual unsafe void OnWatchChanged(ATL.AtlValue* rstrNewValue, [MarshalAs(UnmanagedType.U1)] bool bReadOnly)
        {
            if (m_pWatchValue != null)
            {
                m_pWatchValue.Text = Module1.ToManagedString(rstrNewValue);
                m_pWatchValue.IsReadOnly = bReadOnly;
            }
        }
        #endregion

        #region IHwPart implementation

        public virtual unsafe CMD::ICmd* CreateCmd(int id)
        {
            if (GetParent() != null)
            {
                return GetParent().CreateCmd(id);
            }
            return null;
        }

        public virtual unsafe IPropertyContainer* GetPropertyContainer()
        {
            if (GetParent() != null)
            {
                return GetParent().GetPropertyContainer();
            }
            return null;
        }
        #endregion

        /**
         * @brief   Deletes the native watch part (so the host stops reporting) and releases the click
         *          handler; channel, object info and entry belong to the host and are only dropped.
         */
        unsafe private void DisposeUnmanagedObjects()
        {
            if (m_pNativePart != null)
            {
                Module1.DeleteWatchNativePart(m_pNativePart);
                m_pNativePart = null;
            }

            IDisposable d = m_pMouseClickHandler;
            if (d != null)
            {
                d.Dispose();
            }
            m_pMouseClickHandler = null;

            m_pWatchValue = null;
            m_pLabelName = null;
            m_pChannel = null;
            m_pHwObjInfo = null;
            m_pEntry = null;
        }
    }
}
