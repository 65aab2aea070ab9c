namespace ENUM
{
    /// <summary>
    /// Activity type of an event. The value is the "type" part of a tab name "type_id" and the
    /// index into Event_Main.eventObjArray, so it runs from 0 without gaps in board order.
    /// </summary>
    public enum EVENT_TYPE
    {
        ItemExchange = 0,
        TimeLimitLogin,
        FirstPurchase,
        TimeLimitShop,
        AccumulationConsumption,
        OneTimesPurchase,
        AccumulationPurchase,
        Turntable,
        ReceiveAP,
        ContinuousPurchase,
        LevelIAP,
        GrowFunds,
    }

    /// <summary>
    /// receiving_status of a reward: 0 not reached, 1 reached and waiting, 2 claimed. Each event's
    /// one-slot keeps its own BUTTON_RECEVIE_STATUS with WAIT_FOR_RECEIVE = 1.
    /// </summary>
    public enum EventTimeLimitLoginRewardStatus
    {
        CAN_RECEIVE = 1,
    }

    public enum EventFirstPurchaseRewardStatus
    {
        CAN_RECEIVE = 1,
    }

    public enum EventAccumulationConsumptionRewardStatus
    {
        CAN_RECEIVE = 1,
    }

    public enum EventOneTimesPurchaseRewardStatus
    {
        CAN_RECEIVE = 1,
    }

    public enum EventAccumulationPurchaseRewardStatus
    {
        CAN_RECEIVE = 1,
    }

    public enum EventReceiveApRewardStatus
    {
        CAN_RECEIVE = 1,
    }

    public enum EventContinuousPurchaseRewardStatus
    {
        CAN_RECEIVE = 1,
    }

    public enum EventLevelIAPRewardStatus
    {
        CAN_RECEIVE = 1,
    }

    public enum EventGrowFundsRewardStatus
    {
        CAN_RECEIVE = 1,
    }

    /// <summary>
    /// received_status of the first-purchase offer (0 go to purchase, 1 waiting, 2 received, as
    /// in FirstPurchase_Main). The lobby icon and its tip show until the reward is received.
    /// </summary>
    public enum ReceivedStatus
    {
        NotReceived = 2,
    }
}
