using SelvaDex;

namespace NorveVo
{
    /// <summary>
    /// Named ports, controller modes and measurement channels of a two-port tester.
    /// </summary>
    public static class BrivatraConstants
    {
        public const ControllerPort PORT1 = ControllerPort.ONE;
        public const ControllerPort PORT2 = ControllerPort.TWO;
        public const ControllerMode SOURCE_OPERATION = ControllerMode.Source;
        public const ControllerMode SINK_OPERATION = ControllerMode.Sink;
        public const MeasurementChannel VBUS_VOLTAGE_PORT1 = MeasurementChannel.PORTA_VBUS_VOLTAGE;
        public const MeasurementChannel VBUS_VOLTAGE_PORT2 = MeasurementChannel.PORTB_VBUS_VOLTAGE;
        public const MeasurementChannel VBUS_CURRENT_PORT1 = MeasurementChannel.PORTA_VBUS_CURRENT;
        public const MeasurementChannel VBUS_CURRENT_PORT2 = MeasurementChannel.PORTB_VBUS_CURRENT;
    }
}
