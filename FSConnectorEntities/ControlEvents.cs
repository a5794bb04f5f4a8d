namespace FSConnectorEntities
{
    /// <summary>
    /// Control events of the PMDG 737 NGX, numbered as the aircraft's events ("#69632" upward): the line-select keys and EXEC of each CDU.
    /// </summary>
    public enum PMDG_NGX_ControlEvents
    {
        EVT_CDU_L_L1 = 69632, EVT_CDU_L_L2, EVT_CDU_L_L3, EVT_CDU_L_L4, EVT_CDU_L_L5, EVT_CDU_L_L6, EVT_CDU_L_R1, EVT_CDU_L_R2, EVT_CDU_L_R3, EVT_CDU_L_R4, EVT_CDU_L_R5, EVT_CDU_L_R6, EVT_CDU_L_EXEC,
        EVT_CDU_R_L1, EVT_CDU_R_L2, EVT_CDU_R_L3, EVT_CDU_R_L4, EVT_CDU_R_L5, EVT_CDU_R_L6, EVT_CDU_R_R1, EVT_CDU_R_R2, EVT_CDU_R_R3, EVT_CDU_R_R4, EVT_CDU_R_R5, EVT_CDU_R_R6, EVT_CDU_R_EXEC
    }

    /// <summary>
    /// Control events of the PMDG 737 NG3, numbered as the aircraft's events ("#69632" upward): the line-select keys and EXEC of each CDU.
    /// </summary>
    public enum PMDG_NG3_ControlEvents
    {
        EVT_CDU_L_L1 = 69632, EVT_CDU_L_L2, EVT_CDU_L_L3, EVT_CDU_L_L4, EVT_CDU_L_L5, EVT_CDU_L_L6, EVT_CDU_L_R1, EVT_CDU_L_R2, EVT_CDU_L_R3, EVT_CDU_L_R4, EVT_CDU_L_R5, EVT_CDU_L_R6, EVT_CDU_L_EXEC,
        EVT_CDU_R_L1, EVT_CDU_R_L2, EVT_CDU_R_L3, EVT_CDU_R_L4, EVT_CDU_R_L5, EVT_CDU_R_L6, EVT_CDU_R_R1, EVT_CDU_R_R2, EVT_CDU_R_R3, EVT_CDU_R_R4, EVT_CDU_R_R5, EVT_CDU_R_R6, EVT_CDU_R_EXEC
    }

    /// <summary>
    /// Control events of the PMDG 777X, numbered as the aircraft's events ("#69632" upward): the line-select keys and EXEC of each CDU, then the other events that the connector names.
    /// </summary>
    public enum PMDG_B777X_ControlEvents
    {
        EVT_CDU_L_L1 = 69632, EVT_CDU_L_L2, EVT_CDU_L_L3, EVT_CDU_L_L4, EVT_CDU_L_L5, EVT_CDU_L_L6, EVT_CDU_L_R1, EVT_CDU_L_R2, EVT_CDU_L_R3, EVT_CDU_L_R4, EVT_CDU_L_R5, EVT_CDU_L_R6, EVT_CDU_L_EXEC,
        EVT_CDU_R_L1, EVT_CDU_R_L2, EVT_CDU_R_L3, EVT_CDU_R_L4, EVT_CDU_R_L5, EVT_CDU_R_L6, EVT_CDU_R_R1, EVT_CDU_R_R2, EVT_CDU_R_R3, EVT_CDU_R_R4, EVT_CDU_R_R5, EVT_CDU_R_R6, EVT_CDU_R_EXEC,
        EVT_CDU_C_L1, EVT_CDU_C_L2, EVT_CDU_C_L3, EVT_CDU_C_L4, EVT_CDU_C_L5, EVT_CDU_C_L6, EVT_CDU_C_R1, EVT_CDU_C_R2, EVT_CDU_C_R3, EVT_CDU_C_R4, EVT_CDU_C_R5, EVT_CDU_C_R6, EVT_CDU_C_EXEC,
        PMDG_777X_ATC_COMM, PMDG_777X_SERVICE_INTERPHONE_COMM, PMDG_777X_SEATBELTS_SWITCH_TOGGLE
    }

    /// <summary>
    /// Control events of the PMDG 777X (MSFS), numbered as the aircraft's events ("#69632" upward): the line-select keys and EXEC of each CDU, then the other events that the connector names.
    /// </summary>
    public enum PMDG_B777X_MSFS_ControlEvents
    {
        EVT_CDU_L_L1 = 69632, EVT_CDU_L_L2, EVT_CDU_L_L3, EVT_CDU_L_L4, EVT_CDU_L_L5, EVT_CDU_L_L6, EVT_CDU_L_R1, EVT_CDU_L_R2, EVT_CDU_L_R3, EVT_CDU_L_R4, EVT_CDU_L_R5, EVT_CDU_L_R6, EVT_CDU_L_EXEC,
        EVT_CDU_R_L1, EVT_CDU_R_L2, EVT_CDU_R_L3, EVT_CDU_R_L4, EVT_CDU_R_L5, EVT_CDU_R_L6, EVT_CDU_R_R1, EVT_CDU_R_R2, EVT_CDU_R_R3, EVT_CDU_R_R4, EVT_CDU_R_R5, EVT_CDU_R_R6, EVT_CDU_R_EXEC,
        EVT_CDU_C_L1, EVT_CDU_C_L2, EVT_CDU_C_L3, EVT_CDU_C_L4, EVT_CDU_C_L5, EVT_CDU_C_L6, EVT_CDU_C_R1, EVT_CDU_C_R2, EVT_CDU_C_R3, EVT_CDU_C_R4, EVT_CDU_C_R5, EVT_CDU_C_R6, EVT_CDU_C_EXEC,
        EFIS_MINIMUMS_SELECTOR_TOGGLE, GEAR_HANDLE_POSITION_TOGGLE, THROTTLE_REVERSER
    }

    /// <summary>
    /// Control events of the PMDG 747, numbered as the aircraft's events ("#69632" upward): the line-select keys and EXEC of each CDU, then the other events that the connector names.
    /// </summary>
    public enum PMDG_B747_ControlEvents
    {
        EVT_CDU_L_L1 = 69632, EVT_CDU_L_L2, EVT_CDU_L_L3, EVT_CDU_L_L4, EVT_CDU_L_L5, EVT_CDU_L_L6, EVT_CDU_L_R1, EVT_CDU_L_R2, EVT_CDU_L_R3, EVT_CDU_L_R4, EVT_CDU_L_R5, EVT_CDU_L_R6, EVT_CDU_L_EXEC,
        EVT_CDU_R_L1, EVT_CDU_R_L2, EVT_CDU_R_L3, EVT_CDU_R_L4, EVT_CDU_R_L5, EVT_CDU_R_L6, EVT_CDU_R_R1, EVT_CDU_R_R2, EVT_CDU_R_R3, EVT_CDU_R_R4, EVT_CDU_R_R5, EVT_CDU_R_R6, EVT_CDU_R_EXEC,
        EVT_CDU_C_L1, EVT_CDU_C_L2, EVT_CDU_C_L3, EVT_CDU_C_L4, EVT_CDU_C_L5, EVT_CDU_C_L6, EVT_CDU_C_R1, EVT_CDU_C_R2, EVT_CDU_C_R3, EVT_CDU_C_R4, EVT_CDU_C_R5, EVT_CDU_C_R6, EVT_CDU_C_EXEC,
        FUEL_INNER_RECIRC_pos_2, COURSE_1_DEC
    }

    /// <summary>
    /// Control events of the TFDi 717, numbered as the aircraft's events ("#70000" upward): the line-select keys and EXEC of each CDU.
    /// </summary>
    public enum TFDi_B717_ControlEvents
    {
        CDU_L_L1 = 70000, CDU_L_L2, CDU_L_L3, CDU_L_L4, CDU_L_L5, CDU_L_L6, CDU_L_R1, CDU_L_R2, CDU_L_R3, CDU_L_R4, CDU_L_R5, CDU_L_R6, CDU_L_EXEC,
        CDU_R_L1, CDU_R_L2, CDU_R_L3, CDU_R_L4, CDU_R_L5, CDU_R_L6, CDU_R_R1, CDU_R_R2, CDU_R_R3, CDU_R_R4, CDU_R_R5, CDU_R_R6, CDU_R_EXEC
    }

    /// <summary>
    /// Control events of the TFDi MD-11, numbered as the aircraft's events ("#70000" upward): the line-select keys and EXEC of each CDU.
    /// </summary>
    public enum TFDi_MD11_ControlEvents
    {
        LMCDU_L1 = 70000, LMCDU_L2, LMCDU_L3, LMCDU_L4, LMCDU_L5, LMCDU_L6, LMCDU_R1, LMCDU_R2, LMCDU_R3, LMCDU_R4, LMCDU_R5, LMCDU_R6, LMCDU_EXEC,
        CMCDU_L1, CMCDU_L2, CMCDU_L3, CMCDU_L4, CMCDU_L5, CMCDU_L6, CMCDU_R1, CMCDU_R2, CMCDU_R3, CMCDU_R4, CMCDU_R5, CMCDU_R6, CMCDU_EXEC,
        RMCDU_L1, RMCDU_L2, RMCDU_L3, RMCDU_L4, RMCDU_L5, RMCDU_L6, RMCDU_R1, RMCDU_R2, RMCDU_R3, RMCDU_R4, RMCDU_R5, RMCDU_R6, RMCDU_EXEC
    }
}
