using System.Collections.Generic;

namespace TALTALOR.Common.Equipment
{
    public enum Status { Off, On }

    public enum MeasuringObject { SurfaceOfOxidePolySi }

    /// <summary>
    /// The commands of the focus sensor, sent by number.
    /// </summary>
    public enum OperateCommand { }

    /// <summary>
    /// The measuring units. No unit is selected while the value is 0.
    /// </summary>
    public enum MetroUnitType { MetroUnitA = 1, MetroUnitB = 2 }

    public enum Axis { X }

    /// <summary>
    /// The focus sensor driver. machineNo is the sensor channel (board number).
    /// </summary>
    public interface FocusSensorDriverInterface
    {
        void ConnectServer(string connectStr);
        void DisconnectServer();
        MeasuringObject GetMeasuringObject(byte machineNo);
        void SetMeasuringObject(MeasuringObject measuringObject, byte machineNo);
        int GetEdgeThreshold(byte machineNo);
        void SetEdgeThreshold(int value, byte machineNo);
        int GetBackgroundRemovingLevelBeforeAddition(byte machineNo);
        void SetBackgroundRemovingLevelBeforeAddition(int value, byte machineNo);
        int GetSmoothingLevel(byte machineNo);
        void SetSmoothingLevel(int value, byte machineNo);
        int GetOffsetAtZeroReset(byte machineNo);
        void SetOffsetAtZeroReset(int value, byte machineNo);
        Status GetStatus(byte machineNo);
        void SetStatus(Status status, byte machineNo);
        void SetCommunicationStatus(Status status);
        void OperateCommand(OperateCommand command, byte machineNo);
        double MeasurementResult(byte machineNo);
        void DataCollectionOperation(string command);
        void TimerOperation(int operation, byte machineNo);
        List<double> GetBufferedData(byte machineNo);
        void SetMeasureMode(byte machineNo, byte filter, byte mode);
        List<double> GetStressData();
    }
}
