using System;
using System.Reflection;
using Microsoft.Office.Interop.Outlook;

namespace LorraLin
{
    /// <summary>
    /// Wraps an item of unknown type, such as Inspector.CurrentItem, so its class can be asked
    /// without casting to each Outlook item interface in turn.
    /// </summary>
    public class OutlookItem
    {
        private object m_Item;

        public OutlookItem(object item)
        {
            m_Item = item;
        }

        /// <summary>
        /// Appointments are recognised by their interface. Any other item reports its Class
        /// through late binding, as every Outlook item carries one; a null item or an object
        /// without Class throws.
        /// </summary>
        public OlObjectClass Class
        {
            get
            {
                if (m_Item is AppointmentItem)
                {
                    return OlObjectClass.olAppointment;
                }

                return (OlObjectClass)m_Item.GetType().InvokeMember("Class", BindingFlags.GetProperty, null, m_Item, null);
            }
        }
    }
}
