/*
 * A narrow toolbar user control for a signal plot: it turns button clicks into public events and
 * keeps each button's look in step with its own state. The zoom-in, zoom-out, pan and none check
 * buttons form one exclusive mouse-mode group. Their click handlers check one of them, clear the
 * rest, redraw icons through UpdateImages and then raise that mode's event. The move, expand,
 * reduce, fit, merge, horizontal-zoom, save and load buttons mainly forward the click, while play
 * and live update also swap their image and tooltip title. The host reads state through the
 * *Checked and *Enabled properties, and calls ChannelsSelected, UpdatePlayButton and the Enable
 * methods to reflect its own state; every event is raised with null event arguments.
 */
using EvsaDex.Properties;

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Button = System.Windows.Forms.Button;


namespace EvsaDex.CustomControls
{
    public partial class ChartControlPanel : UserControl
    {
        /// <summary>
        /// Builds the designer controls, attaches tooltips and puts the mode group into its default
        /// of None checked with zoom and pan cleared. UpdateImages is not called here; the
        /// designer's starting images already match this default (zoom_in, zoom_out, hand_filled_24
        /// and cursor_selected).
        /// </summary>
        public ChartControlPanel()
        {
            InitializeComponent();
           
            // Must follow InitializeComponent, which creates ControlPanelToolTip and every button
            // it targets.
            SetToolTip();
            // Setting Checked directly raises none of the mode events, because those are raised
            // only from the click handlers.
            ChkBtnZoom.Checked = false;
            ChkBtnZoomOut.Checked = false;
            ChkPan.Checked = false;
            ChkNone.Checked = true;
        }
        /// <summary>
        /// Returns the mode group to None and reassigns tooltips for a host that reuses the
        /// control. Unlike the constructor, it calls UpdateImages so the highlighted icon of a
        /// previously chosen mode is redrawn. Play state, live update and marker are left
        /// unchanged, because _isPlaying and those check boxes are not touched.
        /// </summary>
        public void InitializeControls()
        {
            SetToolTip();
            ChkBtnZoom.Checked = false;
            ChkBtnZoomOut.Checked = false;
            ChkPan.Checked = false;
            ChkNone.Checked = true;
            UpdateImages();
        }
        /// <summary>
        /// Sets the tool tip.
        /// </summary>
        private void SetToolTip()
        {
            // Each tooltip takes its title from a Resources string, uses inline body text and
            // passes the same information icon for both image slots. The play tooltip starts with
            // the play title; BtnPlay_Click and UpdatePlayButton later switch it between play and
            // stop titles.
            ControlPanelToolTip.SetSuperTooltip(BtnPlay, new DevComponents.DotNetBar.SuperTooltipInfo(
                                                Resources.PlayButtonText,
                                                "",
                                                "Click play button to start streaming signal",
                                                Resources.Information_20,
                                                Resources.Information_20,
                                                DevComponents.DotNetBar.eTooltipColor.Office2003));

            // The channel-dependent buttons ask the user to pick a channel first, which matches
            // the disabled-looking icons that ChannelsSelected(false) shows.
            ControlPanelToolTip.SetSuperTooltip(BtnMoveUpCurrentChartArea, new DevComponents.DotNetBar.SuperTooltipInfo(
                                                            Resources.MoveUpChartAreaText,
                                                            "",
                                                            "Select Channel before moving Signal Plot",
                                                            Resources.Information_20,
                                                            Resources.Information_20,
                                                            DevComponents.DotNetBar.eTooltipColor.Office2003));
            ControlPanelToolTip.SetSuperTooltip(BtnMoveDownCurrentChartArea, new DevComponents.DotNetBar.SuperTooltipInfo(
                                                Resources.MoveDownChartAreaText,
                                                "",
                                                "Select Channel before moving Signal Plot",
                                                Resources.Information_20,
                                                Resources.Information_20,
                                                DevComponents.DotNetBar.eTooltipColor.Office2003));

            ControlPanelToolTip.SetSuperTooltip(BtnExpandCurrentChartAreas, new DevComponents.DotNetBar.SuperTooltipInfo(
                                                Resources.ExpandChartAreaText,
                                                "",
                                                "Select Channel before Expanding Signal Plot",
                                                Resources.Information_20,
                                                Resources.Information_20,
                                                DevComponents.DotNetBar.eTooltipColor.Office2003));

            ControlPanelToolTip.SetSuperTooltip(BtnReduceCurrentChartAreas, new DevComponents.DotNetBar.SuperTooltipInfo(
                                                Resources.ReduceChartAreaText,
                                                "",
                                                "Select Channel before Reducing Signal Plot",
                                                Resources.Information_20,
                                                Resources.Information_20,
                                                DevComponents.DotNetBar.eTooltipColor.Office2003));

            ControlPanelToolTip.SetSuperTooltip(BtnFitCurrentChartArea, new DevComponents.DotNetBar.SuperTooltipInfo(
                                                Resources.FitChartAreaText,
                                                "",
                                                "Click Fit button to update plot in single window",
                                                Resources.Information_20,
                                                Resources.Information_20,
                                                DevComponents.DotNetBar.eTooltipColor.Office2003));

            ControlPanelToolTip.SetSuperTooltip(ChkBtnZoom, new DevComponents.DotNetBar.SuperTooltipInfo(
                                                Resources.ZoomInText,
                                                "",
                                                "Select Zoomin Button to zoom selected area in the Signal",
                                                Resources.Information_20,
                                                Resources.Information_20,
                                                DevComponents.DotNetBar.eTooltipColor.Office2003));

            ControlPanelToolTip.SetSuperTooltip(ChkBtnZoomOut, new DevComponents.DotNetBar.SuperTooltipInfo(
                                                Resources.ZoomOutText,
                                                "",
                                                "Click ZoomOut Button to Un-zoom Signal",
                                                Resources.Information_20,
                                                Resources.Information_20,
                                                DevComponents.DotNetBar.eTooltipColor.Office2003));

            ControlPanelToolTip.SetSuperTooltip(ChkPan, new DevComponents.DotNetBar.SuperTooltipInfo(
                                                Resources.PanText,
                                                "",
                                                "Select Pan Button to drag the signal plot",
                                                Resources.Information_20,
                                                Resources.Information_20,
                                                DevComponents.DotNetBar.eTooltipColor.Office2003));

            ControlPanelToolTip.SetSuperTooltip(ChkNone, new DevComponents.DotNetBar.SuperTooltipInfo(
                                                Resources.NoneText,
                                                "",
                                                "Click Cursor to reset mouse selection",
                                                Resources.Information_20,
                                                Resources.Information_20,
                                                DevComponents.DotNetBar.eTooltipColor.Office2003));

            // Starts with the stop-live-update title because the designer leaves ChkLiveUpdate
            // checked. ChkLiveUpdate_CheckedChanged retitles it on each later change.
            ControlPanelToolTip.SetSuperTooltip(ChkLiveUpdate, new DevComponents.DotNetBar.SuperTooltipInfo(
                                                Resources.StopLiveUpdateText,
                                                "",
                                                "Click Pause button to pause the signal  ",
                                                Resources.Information_20,
                                                Resources.Information_20,
                                                DevComponents.DotNetBar.eTooltipColor.Office2003));

            ControlPanelToolTip.SetSuperTooltip(BtnMerge, new DevComponents.DotNetBar.SuperTooltipInfo(
                                                Resources.MergeChartAreaText,
                                                "",
                                                "Click Merge Button to merge all signals",
                                                Resources.Information_20,
                                                Resources.Information_20,
                                                DevComponents.DotNetBar.eTooltipColor.Office2003));

            ControlPanelToolTip.SetSuperTooltip(BtnUnMerge, new DevComponents.DotNetBar.SuperTooltipInfo(
                                                Resources.UnMergeChartAreaText,
                                                "",
                                                "Click un-Merge Button to reset Merge",
                                                Resources.Information_20,
                                                Resources.Information_20,
                                                DevComponents.DotNetBar.eTooltipColor.Office2003));

            ControlPanelToolTip.SetSuperTooltip(ChkMarker, new DevComponents.DotNetBar.SuperTooltipInfo(
                                                 Resources.MarkersText,
                                                 "",
                                                 "Click Markers to get Voltage/current values with time",
                                                 Resources.Information_20,
                                                 Resources.Information_20,
                                                 DevComponents.DotNetBar.eTooltipColor.Office2003));

            ControlPanelToolTip.SetSuperTooltip(btnHoriZoomin, new DevComponents.DotNetBar.SuperTooltipInfo(
                                                 Resources.VerticalScalingText,
                                                 "",
                                                 "Select Channel before Scaling Signal Plot",
                                                 Resources.Information_20,
                                                 Resources.Information_20,
                                                 DevComponents.DotNetBar.eTooltipColor.Office2003));
            ControlPanelToolTip.SetSuperTooltip(btnHoriZoomOut, new DevComponents.DotNetBar.SuperTooltipInfo(
                                                 Resources.VerticalunscallingText,
                                                 "",
                                                 "Select Channel before un-Scaling Signal Plot",
                                                 Resources.Information_20,
                                                 Resources.Information_20,
                                                 DevComponents.DotNetBar.eTooltipColor.Office2003));

            ControlPanelToolTip.SetSuperTooltip(btnSave, new DevComponents.DotNetBar.SuperTooltipInfo(
                                                 Resources.SaveText,
                                                 "",
                                                 "Click Save button to save the Signal Plot in customized location",
                                                 Resources.Information_20,
                                                 Resources.Information_20,
                                                 DevComponents.DotNetBar.eTooltipColor.Office2003));
            ControlPanelToolTip.SetSuperTooltip(btnLoad, new DevComponents.DotNetBar.SuperTooltipInfo(
                                                 Resources.LoadText,
                                                 "",
                                                 "Click load button to Load Signal to plot",
                                                 Resources.Information_20,
                                                 Resources.Information_20,
                                                 DevComponents.DotNetBar.eTooltipColor.Office2003));
           
        }


        /// <summary>
        /// Swaps the icons of the six channel-dependent buttons (expand, reduce, move up, move down
        /// and both horizontal zooms) between normal and disabled-looking images. Only Image
        /// changes and Enabled is never touched, so these buttons still raise their events when no
        /// channel is selected. Fit, merge and unmerge call this with false themselves.
        /// </summary>
        public void ChannelsSelected(bool channelsSelected)
        {
            BtnExpandCurrentChartAreas.Image = channelsSelected ? Resources.Expand_16 : Resources.Expand_Disable_16;
            BtnReduceCurrentChartAreas.Image = channelsSelected ? Resources.Compress_16 : Resources.Compress_Disable_16;
            BtnMoveUpCurrentChartArea.Image = channelsSelected ? Resources.sort_up_24 : Resources.sort_up_Disable_24;
            BtnMoveDownCurrentChartArea.Image = channelsSelected ? Resources.sort_down_24 : Resources.sort_down_Disable_24;
            btnHoriZoomOut.Image = channelsSelected ? Resources.HorizontalZoomOut : Resources.horizontalZoomOut_Disable_24;
            btnHoriZoomin.Image = channelsSelected ? Resources.HorizontalZoomIn : Resources.Horizontalzoomin_Disable_24;
        }


        #region Events

        #region ZoomIn

        /// <summary>
        /// Occurs when [zoom in button pressed].
        /// </summary>
        public event EventHandler ZoomInButtonPressed;

        /// <summary>
        /// Gets a value indicating whether [zoom in button checked].
        /// </summary>
        /// <value><c>true</c> if [zoom in button checked]; otherwise, <c>false</c>.</value>
        public bool ZoomInButtonChecked
        {
            get
            {
                return ChkBtnZoom.Checked;
            }
        }

        /// <summary>
        /// Event Handles, Zoom in button click.
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ChkBtnZoom_Click(object sender, EventArgs e)
        {
            // The designer turns AutoCheck off for this button, so a click does not toggle it and
            // the handler sets Checked itself. A click while zoom-in is already active returns
            // here: the mode cannot be switched off by clicking it again, and no repeat event is
            // raised. The user leaves the mode by picking another one.
            if (ChkBtnZoom.Checked)
                return;
            // Checks zoom-in and clears the other three group members. Example: starting from None
            // checked, ZoomIn becomes true and ZoomOut, Pan and None become false.
            ChkBtnZoom.Checked = !ChkBtnZoom.Checked;
            ChkBtnZoomOut.Checked = !ChkBtnZoom.Checked;
            ChkPan.Checked = !ChkBtnZoom.Checked;
            ChkNone.Checked = !ChkBtnZoom.Checked;
            // Runs after all four states are set, because UpdateImages picks each icon from the
            // current Checked value.
            UpdateImages();


            if (ChkBtnZoom.Checked)
            {
                ChkBtnZoomOut.Checked = false;
                ChkPan.Checked = false;
                ChkNone.Checked = false;
            }
            // Raised after the state change, so a subscriber reading ZoomInButtonChecked sees
            // true.
            if (ZoomInButtonPressed != null)
            {
                ZoomInButtonPressed(this, null);
            }
        }
        #endregion

        #region ZoomOut

        /// <summary>
        /// Occurs when [zoom out button pressed].
        /// </summary>
        public event EventHandler ZoomOutButtonPressed;

        /// <summary>
        /// Gets a value indicating whether [zoom out button checked].
        /// </summary>
        /// <value><c>true</c> if [zoom out button checked]; otherwise, <c>false</c>.</value>
        public bool ZoomOutButtonChecked
        {
            get
            {
                return ChkBtnZoomOut.Checked;
            }
        }

        /// <summary>
        /// Event Handles, ZoomOut Button click.
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ChkBtnZoomOut_Click(object sender, EventArgs e)
        {
            // Unlike zoom-in, a click while zoom-out is already active is not ignored. It raises
            // ZoomOutButtonPressed again without changing any state, so each further click
            // produces one more event.
            if (ChkBtnZoomOut.Checked)
                ZoomOutButtonPressed?.Invoke(this, null);
            else
            {
                // The first click into this mode does the same switch as the other group members,
                // leaving only zoom-out checked. It then raises the event once.
                ChkBtnZoomOut.Checked = !ChkBtnZoomOut.Checked;
                ChkBtnZoom.Checked = !ChkBtnZoomOut.Checked;
                ChkPan.Checked = !ChkBtnZoomOut.Checked;
                ChkNone.Checked = !ChkBtnZoomOut.Checked;
                UpdateImages();

                if (ChkBtnZoomOut.Checked)
                {
                    ChkBtnZoom.Checked = false;
                    ChkPan.Checked = false;
                    ChkNone.Checked = false;
                }
                if (ZoomOutButtonPressed != null)
                {
                    ZoomOutButtonPressed(this, null);
                }
            }
        }
        #endregion

        #region Pan

        /// <summary>
        /// Occurs when [pan button pressed].
        /// </summary>
        public event EventHandler PanButtonPressed;

        /// <summary>
        /// Gets a value indicating whether [pan button checked].
        /// </summary>
        /// <value><c>true</c> if [pan button checked]; otherwise, <c>false</c>.</value>
        public bool PanButtonChecked
        {
            get
            {
                return ChkPan.Checked;
            }
        }

        /// <summary>
        /// Event Handles, Pan button click.
        /// </summary>
        /// <param name="sender">Sender Object</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ChkPan_Click(object sender, EventArgs e)
        {
            // Follows the zoom-in pattern: the handler ignores the click if pan is already active;
            // otherwise it makes pan the only checked member of the group before raising
            // PanButtonPressed.
            if (ChkPan.Checked)
                return;
            ChkPan.Checked = !ChkPan.Checked;
            ChkBtnZoomOut.Checked = !ChkPan.Checked;
            ChkBtnZoom.Checked = !ChkPan.Checked;
            ChkNone.Checked = !ChkPan.Checked;
            UpdateImages();

            if (ChkPan.Checked)
            {
                ChkBtnZoom.Checked = false;
                ChkBtnZoomOut.Checked = false;
                ChkNone.Checked = false;
            }
            if (PanButtonPressed != null)
            {
                PanButtonPressed(this, null);
            }
        }
        #endregion

        #region "None Button"
        /// <summary>
        /// Raised by ChkNone_Click, and also by BtnFitCurrentChartArea_Click just before a fit.
        /// </summary>
        public event EventHandler NoneButtonPressed;

        public bool NoneButtonChecked
        {
            get
            {
                return ChkNone.Checked;
            }
        }

        /// <summary>
        /// Returns to plain cursor mode, with no zoom or pan. The handler ignores the click when
        /// None is already checked; otherwise it clears the other three, refreshes icons and raises
        /// NoneButtonPressed.
        /// </summary>
        private void ChkNone_Click(object sender, EventArgs e)
        {
            if (ChkNone.Checked)
                return;

            ChkNone.Checked = !ChkNone.Checked;
            ChkPan.Checked = !ChkNone.Checked;
            ChkBtnZoomOut.Checked = !ChkNone.Checked;
            ChkBtnZoom.Checked = !ChkNone.Checked;
            UpdateImages();

            if (ChkNone.Checked)
            {
                ChkBtnZoom.Checked = false;
                ChkBtnZoomOut.Checked = false;
                ChkPan.Checked = false;
            }

            if (NoneButtonPressed != null)
            {
                NoneButtonPressed(this, null);
            }
        }
        #endregion

        /// <summary>
        /// Updates the images.
        /// </summary>
        private void UpdateImages()
        {
            // Covers only the four mode buttons and depends on their Checked values alone, so it
            // must run after those values are set. Marker, live update and play swap their own
            // images in their handlers. Pan shows hand_24 when checked and hand_filled_24 when
            // cleared.
            ChkBtnZoom.Image = ChkBtnZoom.Checked ? Resources.zoom_in_24 : Resources.zoom_in;
            ChkBtnZoomOut.Image = ChkBtnZoomOut.Checked ? Resources.zoom_out_24 : Resources.zoom_out;
            ChkPan.Image = ChkPan.Checked ? Resources.hand_24 : Resources.hand_filled_24;
            ChkNone.Image = ChkNone.Checked ? Resources.cursor_selected : Resources.cursor_unselected;
        }

        #region Waveform move
        /// <summary>
        /// Occurs when the move down button is pressed.
        /// </summary>
        public event EventHandler MoveChartAreaUpEvent;
        /// <summary>
        /// Handles the move down button click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void BtnMoveDownCurrentChartArea_Click(object sender, EventArgs e)
        {
            // The move-down button raises MoveChartAreaUpEvent. Subscribers must attach by event
            // name with this pairing in mind.
            if (MoveChartAreaUpEvent != null)
            {
                MoveChartAreaUpEvent(this, null);
            }
        }
        /// <summary>
        /// Occurs when the move up button is pressed.
        /// </summary>
        public event EventHandler MoveChartAreaDownEvent;
        /// <summary>
        /// Handles the move up button click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void BtnMoveUpCurrentChartArea_Click(object sender, EventArgs e)
        {
            // Clicking the move-up button raises MoveChartAreaDownEvent.
            if (MoveChartAreaDownEvent != null)
            {
                MoveChartAreaDownEvent(this, null);
            }
        }
        /// <summary>
        /// Occurs when [expand chart area event].
        /// </summary>
        public event EventHandler ExpandChartAreaEvent;
        /// <summary>
        /// Buttons the expand current chart areas click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
         private void BtnExpandCurrentChartAreas_Click(object sender, EventArgs e)
        {
            // Raised without checking channel selection; the host decides which chart areas, if
            // any, are affected.
            if (ExpandChartAreaEvent != null)
            {
                ExpandChartAreaEvent(this, null);
            }
        }
        /// <summary>
        /// Occurs when [reduce chart area event].
        /// </summary>
        public event EventHandler ReduceChartAreaEvent;
        /// <summary>
        /// Buttons the reduce current chart areas click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void BtnReduceCurrentChartAreas_Click(object sender, EventArgs e)
        {
            if (ReduceChartAreaEvent != null)
            {
                ReduceChartAreaEvent(this, null);
            }
        }
        /// <summary>
        /// Occurs when [fit chart area event].
        /// </summary>
        public event EventHandler FitChartAreaEvent;
        /// <summary>
        /// Buttons the fit current chart area click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void BtnFitCurrentChartArea_Click(object sender, EventArgs e)
        {
            // Clears all four mode buttons, including None, so no mouse mode is checked after a
            // fit. It also returns the channel-dependent icons to their disabled look.
            ChkBtnZoom.Checked = false;
            ChkBtnZoomOut.Checked = false;
            ChkPan.Checked = false;
            ChkNone.Checked = false;
            ChannelsSelected(false);

            // NoneButtonPressed is raised only when FitChartAreaEvent has a subscriber, and always
            // before it, so a host handling both resets its mouse mode first and then fits. If
            // FitChartAreaEvent has no subscriber, neither event is raised.
            if (FitChartAreaEvent != null)
            {
                if (NoneButtonPressed != null) NoneButtonPressed(this, null);
                FitChartAreaEvent(this, null);
            }
        }
        #endregion
        #region Home button
        /// <summary>
        /// Raised from the CheckedChanged handler, so it fires on any change of
        /// ChkLiveUpdate.Checked, whether caused by a click or by code.
        /// </summary>
        public event EventHandler LiveUpdateCheckedChangedEvent;

        /// <summary>
        /// Gets a value indicating whether [live update enabled].
        /// </summary>
        /// <value><c>true</c> if [live update enabled]; otherwise, <c>false</c>.</value>
        public bool LiveUpdateEnabled
        {
            get
            {
                return ChkLiveUpdate.Checked;
            }
        }

        /// <summary>
        /// ChkLiveUpdate keeps the default AutoCheck, so the box toggles itself on click before
        /// this runs. The designer attaches the handler after setting Checked to true, so the
        /// initial state does not trigger it. The order is: swap the live/paused icon, notify the
        /// host, which can read LiveUpdateEnabled, then retitle the tooltip.
        /// </summary>
        private void ChkLiveUpdate_CheckedChanged(object sender, EventArgs e)
        {
            ChkLiveUpdate.Image = ChkLiveUpdate.Checked ? Resources.Live_Update : Resources.Pause_Update;

            if (LiveUpdateCheckedChangedEvent != null)
            {
                LiveUpdateCheckedChangedEvent(this, null);
            }
            // Checked means live updating is on, so the title offers to stop it; unchecked offers
            // to resume.
            string StopResumeLiveUpdateToolTipString = ChkLiveUpdate.Checked
                ? Resources.StopLiveUpdateText
                : Resources.ResumeLiveUpdateText;

            // The body text here differs from the one SetToolTip assigns. After the first toggle,
            // this body is shown in both states.
            ControlPanelToolTip.SetSuperTooltip(ChkLiveUpdate, new DevComponents.DotNetBar.SuperTooltipInfo(
                                                StopResumeLiveUpdateToolTipString,
                                                "",
                                                "Click Reset button to reset signal  ",
                                                Resources.Information_20,
                                                Resources.Information_20,
                                                DevComponents.DotNetBar.eTooltipColor.Office2003));

        }


        private void ChkBtnZoomOut_CheckedChanged(object sender, EventArgs e)
        {

        }
        #endregion

        #region 'Marker' button
        /// <summary>
        /// Raised on every change of ChkMarker.Checked; the host reads MarkerEnabled to learn the
        /// new state.
        /// </summary>
        public event EventHandler MarkerStatusChangedEvent;

        /// <summary>
        /// Gets a value indicating whether [marker enabled].
        /// </summary>
        /// <value><c>true</c> if [marker enabled]; otherwise, <c>false</c>.</value>
        public bool MarkerEnabled
        {
            get
            {
                return ChkMarker.Checked;
            }
        }

        /// <summary>
        /// ChkMarker keeps the default AutoCheck, so each click toggles it and this runs. The
        /// Marker_Off image is shown while markers are enabled, and the Marker image while they are
        /// off.
        /// </summary>
        private void ChkMarker_CheckedChanged(object sender, EventArgs e)
        {
            ChkMarker.Image = ChkMarker.Checked ? Resources.Marker_Off : Resources.Marker;
            if (MarkerStatusChangedEvent != null)
            {
                MarkerStatusChangedEvent(this, null);
            }
        }
        #endregion
        #region Merge and unmerge

        public event EventHandler MergeChartAreaEvent;

        /// <summary>
        /// Resets the channel-dependent icons before raising the event. If the host calls
        /// ChannelsSelected(true) from its handler, that later call decides the final icons.
        /// </summary>
        private void BtnMerge_Click(object sender, EventArgs e)
        {
            ChannelsSelected(false);
            if (MergeChartAreaEvent != null)
            {
                MergeChartAreaEvent(this, null);
            }
        }

        public event EventHandler UnmergeChartAreaEvent;

        /// <summary>
        /// Same order as BtnMerge_Click: icons are reset to disabled first, then
        /// UnmergeChartAreaEvent is raised.
        /// </summary>
        private void BtnUnMerge_Click(object sender, EventArgs e)
        {
            ChannelsSelected(false);
            if (UnmergeChartAreaEvent != null)
            {
                UnmergeChartAreaEvent(this, null);
            }
        }
        #endregion
        #region "Play"

        public event EventHandler PlayEvent;
        public event EventHandler StopEvent;
        /// <summary>
        /// Local record of whether capture is running. It starts false to match the play_enabled
        /// image set by the designer. BtnPlay_Click flips it, and UpdatePlayButton overwrites it
        /// with the host's value.
        /// </summary>
        private Boolean _isPlaying = false;
        /// <summary>
        /// Toggles capture state, swaps the play/stop icon and tooltip title, then raises PlayEvent
        /// when starting or StopEvent when stopping. Example: the first click turns _isPlaying from
        /// false to true, shows stop_enabled and raises PlayEvent; the next click shows
        /// play_enabled and raises StopEvent.
        /// </summary>
        private void BtnPlay_Click(object sender, EventArgs e)
        {
            _isPlaying = !_isPlaying;
            BtnPlay.Image = _isPlaying ? Resources.stop_enabled : Resources.play_enabled;
            string StartStopCaptureToolTip = _isPlaying
                ? Resources.StopButtonText
                : Resources.PlayButtonText;

            ControlPanelToolTip.SetSuperTooltip(BtnPlay, new DevComponents.DotNetBar.SuperTooltipInfo(
                                               StartStopCaptureToolTip,
                                               "",
                                               "Click play button to start streaming signal",
                                               Resources.Information_20,
                                               Resources.Information_20,
                                               DevComponents.DotNetBar.eTooltipColor.Office2003));

            // The event is chosen after the flip, so it matches the new state, not the old one.
            var startStop = _isPlaying ? PlayEvent : StopEvent;
            startStop?.Invoke(this, null);
        }

        /// <summary>
        /// Lets the host align the button with capture that was started or stopped elsewhere. It
        /// changes only the icon and tooltip and raises neither PlayEvent nor StopEvent, so calling
        /// it from their handlers cannot loop. Example: UpdatePlayButton(true) right after a play
        /// click returns early, since _isPlaying is already true.
        /// </summary>
        public void UpdatePlayButton(Boolean captureStatus)
        {
            if (_isPlaying == captureStatus)
                return;

            _isPlaying = captureStatus;
            BtnPlay.Image = _isPlaying ? Resources.stop_enabled : Resources.play_enabled;
            string StartStopCaptureToolTip = _isPlaying
                ? Resources.StopButtonText
                : Resources.PlayButtonText;

            ControlPanelToolTip.SetSuperTooltip(BtnPlay, new DevComponents.DotNetBar.SuperTooltipInfo(
                                               StartStopCaptureToolTip,
                                               "",
                                               "Click play button to start streaming signal",
                                               Resources.Information_20,
                                               Resources.Information_20,
                                               DevComponents.DotNetBar.eTooltipColor.Office2003));
        }
        #endregion
        #endregion
        #region horizanatallscale
        /// <summary>
        /// Occurs when [Horizontal Zoomin Button Clicked].
        /// </summary>
        public event EventHandler HorizontalZoominButtonPressed;
        /// <summary>
        /// Both horizontal zoom buttons and their panel are hidden by the designer, so this fires
        /// only if the host makes them visible.
        /// </summary>
        private void btnHoriZoomin_Click(object sender, EventArgs e)
        {
            if (HorizontalZoominButtonPressed != null)
            {
                HorizontalZoominButtonPressed(this, null);
            }

        }
        /// <summary>
        /// Occurs when [Horizontal Zoomout Event].
        /// </summary>
        public event EventHandler HorizontalZoomOutButtonPressed;
        /// <summary>
        /// Same pass-through as btnHoriZoomin_Click, but for HorizontalZoomOutButtonPressed.
        /// </summary>
        private void btnHoriZoomOut_Click(object sender, EventArgs e)
        {
            if (HorizontalZoomOutButtonPressed != null)
            {
                HorizontalZoomOutButtonPressed(this, null);
            }
        }
        #endregion

        #region "SAVE AND LOAD"
        public event EventHandler SaveTraceEvent;

        /// <summary>
        /// Only forwards the click; choosing a location and writing the trace are left to
        /// subscribers.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if (SaveTraceEvent != null)
            {
                SaveTraceEvent(this, null);
            }
        }

        public event EventHandler LoadTraceEvent;

        /// <summary>
        /// Only forwards the click; picking and reading a trace are left to subscribers.
        /// </summary>
        private void btnLoad_Click(object sender, EventArgs e)
        {
            if (LoadTraceEvent != null)
            {
                LoadTraceEvent(this, null);
            }
        }

        #endregion

        /// <summary>
        /// Enables or disables play, live update, save and load together. The mode, move, fit,
        /// merge and marker buttons are not affected.
        /// </summary>
        public void EnableChartControlButtons(Boolean IsEnable)
        {
            BtnPlay.Enabled = IsEnable;
            ChkLiveUpdate.Enabled = IsEnable;
            btnSave.Enabled = IsEnable;
            btnLoad.Enabled = IsEnable;
        }
        /// <summary>
        /// Same as EnableChartControlButtons but limited to play and live update, leaving save and
        /// load as they were.
        /// </summary>
        public void EnableplayChartControlButtons(Boolean IsEnable)
        {
            BtnPlay.Enabled = IsEnable;
            ChkLiveUpdate.Enabled = IsEnable;
        }
    }
}
