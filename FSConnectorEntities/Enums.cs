/*
 * Names the aircraft the connector can tell apart and the callbacks it sends to the host. Both
 * enums take implicit values counted from zero in declaration order, so inserting or moving a
 * member renumbers every member after it.
 */
namespace FSConnectorEntities
{
    /// <summary>
    /// The aircraft that the connector detected from the simulator's "AircraftLoaded" path.
    /// </summary>
    public enum AircraftType
    {
        /// <summary>
        /// Value 0, so an AircraftType field that was never assigned holds None.
        /// </summary>
        None,
        Invalid,
        PMDG_747_400,
        PMDG_777X,
        PMDG_777X_MSFS,
        PMDG_737_NG3,
        PMDG_737_NGX,
        MaddogX,
        ASCRJPRO,
        ASCRJ,
        TFDi_B717,
        TFDi_MD11,
        QualityWings_787,
        QualityWings_787_HiRes,
        Aerosoft_A320,
        Aerosoft_A330,
        Majestic_Q400,
        FSLabs_A32X,
        iFly_B737MAX
    }

    /// <summary>
    /// The callbacks that the connector sends to the host.
    /// </summary>
    public enum CallbackName
    {
        /// <summary>
        /// BinaryFormatter writes these by number inside InvokeCallbackCommand, so both ends of the
        /// pipe need this same member order.
        /// </summary>
        LogMessage,
        OnSetAircraftTypeData,
        OnPauseChanged,
        OnReceiveData,
        OnResetData,
        OnSetStateData_B737NG3,
        OnSetStateData_B737_CDU,
        OnSetStateData_B777X,
        OnSetStateData_B777_CDU,
        OnSetStateData_B744,
        OnSetStateData_B744_CDU,
        OnSetCDUData_MaddogX_CDUL,
        OnSetCDUData_MaddogX_CDUR,
        OnSetCDUData_MaddogX_PMS,
        OnSetCDUData_ASCRJ_CDUL,
        OnSetCDUData_ASCRJ_CDUR,
        OnSetTabletData_ASCRJ_TAB,
        OnSetCDUData_TFDi_B717_CDUL,
        OnSetCDUData_TFDi_B717_CDUR,
        OnSetCDUData_TFDi_MD11_CDUL,
        OnSetCDUData_TFDi_MD11_CDUC,
        OnSetCDUData_TFDi_MD11_CDUR
    }
}
