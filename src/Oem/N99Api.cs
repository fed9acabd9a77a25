/*
 * Declares the FetionTool.dll entry points for a dual-SIM device: open and close a session, read
 * per-card state, pick the active card and show a network selection window. Oem_N99 in this
 * namespace calls Open first and Close last around the others.
 */
using System.Text;
using System.Runtime.InteropServices;
using System.Media;

namespace Imps.Client.Mobile.Api.Oem
{
    public class N99Api
    {
        [DllImport("FetionTool.dll", EntryPoint = "api_OEMN99_Open")]
        public static extern bool OemN99_Open();
        [DllImport("FetionTool.dll", EntryPoint = "api_OEMN99_Close")]
        public static extern void OemN99_Close();
        [DllImport("FetionTool.dll", EntryPoint = "api_OEMN99_SetActiveCard")]
        public static extern bool OemN99_SetActiveCard(int nCard);
        /// <summary>
        /// The caller supplies szIMSI and passes its length; the disabled and active flags come
        /// back through the two bool refs.
        /// </summary>
        [DllImport("FetionTool.dll", EntryPoint = "api_OEMN99_GetSimCardInfo")]
        public static extern bool OemN99_GetSimCardInfo(int nCard, ref bool bDisabled, ref bool bActive, StringBuilder szIMSI, int imsiBufLenW);
        [DllImport("FetionTool.dll", EntryPoint = "api_OEMN99_SwitchNetSelect")]
        public static extern bool OEMN99_SwitchNetSelect();
        [DllImport("FetionTool.dll", EntryPoint = "api_OEMN99_ShowNetSelectWindow")]
        public static extern bool OEMN99_ShowNetSelectWindow();
    }
}
