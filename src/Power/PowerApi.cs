/*
 * Declares two parameterless helper-library calls that turn a power-control setting on and off,
 * each reporting success as a Boolean.
 */
using System;
using System.Runtime.InteropServices;

namespace Imps.Client.Mobile.Api.Power
{
    /// <summary>
    /// 电源管理
    /// </summary>
    public class PowerApi
    {
        [DllImport("FetionTool.dll", EntryPoint = "apiEnablePowerControl")]
        public static extern Boolean EnablePowerControl();

        [DllImport("FetionTool.dll", EntryPoint = "apiDisablePowerControl")]
        public static extern Boolean DisablePowerControl();
    }
}
