/*
 * Declares the callback signatures the framework uses for grid updates, flash-result changes,
 * button clicks and remote command execution, plus the modes a super-grid data source can take.
 */
using System.Collections.Generic;

namespace AppFrameWork
{
    public delegate void DelegateEditFlashResult(bool enable, int index);
    public delegate void DelegateUpdateFlashResult(bool enable,int index);
    public delegate void DelegateUpdateLastRowColor(int cellNumber, System.Drawing.Color cellColor);
    public delegate void DelegateUpdateCellData(int rowNumber, int cellNumber, object data);
    public delegate void DelegateButtonClick(int cellNumber);
    public enum BRIVATRASuperGridSourceMode
    {
        IRESULT_TABLE=0,
        ARRAYLIST_OF_ROWS=1,
        BUS_SEGMENT=2,
        ARRAYLIST_OF_ROW_INDEX=3

    }

    /// <summary>
    /// Both remote-command delegates take a TCPIPCommand and return the reply as a list of lines.
    /// </summary>
    public delegate List<string> DelegateExecuteRemoteCommand(TCPIPServer.TCPIPCommand objCommand);
    public delegate List<string> DetegateRunRemoteCommand(TCPIPServer.TCPIPCommand objCmd);
}
