/*
 * Raw buffers and CC line packets are buffered here and decoded into the active controller's chunk
 * stores on worker tasks. Producers enqueue through AddQdData, AddRawHSADCData, AddRawADCData and
 * AddCCLinePkt. A one-shot timer then drains those queues with four parallel decode tasks and
 * re-arms itself only after all of them finish. Most store properties delegate to
 * active-controller accessors, so each read can return a different controller's data. In
 * multi-controller mode the IsCompleted_* flags link CC decoding to LSADC decoding. HSADC
 * multi-capture buffers get their start and stop markers checked and their header fields parsed
 * into the HSADC* fields.
 */
using Brivatra.Core.FilesManager;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Timers;

namespace AppFrameWork
{
	[Serializable]
	public partial class GRLRTDataManager
	{
		/// <summary>
		/// ResetDataManager invokes this without a null check, so it must be assigned before that
		/// call; Initialize skips it when unassigned.
		/// </summary>
		public ResetSnifferDelegate ResetSniffer;

		public SignalUpdateDelegate SignalControl;

		[NonSerialized]
		private Dictionary<LSADC_Channel, RealTimeDataModule.CalibrationData> m_CalibrationData;
		public Dictionary<LSADC_Channel, RealTimeDataModule.CalibrationData> ChannelCalibrationInfo
		{
			get
			{
				return m_CalibrationData;
			}
		}

		public SaveHSADCObject SaveHSADCInFile;

		private int m_QdTimestampFragmentByteCount = 0;

		StreamWriter m_DebugLog = null;

		[NonSerialized]
		private SortedDictionary<long, DebugData> m_DebugData;

		public bool m_SelfDiagnosisEnabled = false;
		public bool IsValidCalibrationDataRead = false;
		public string m_StrSignalPlotFolderLoc;
		public Dictionary<int, RTDataModel.RTSignalStore> ADCRawStore = null;
		/// <summary>
		/// SetSampleIntervalTicks overwrites this together with SAMPLE_PER_MILLISECOND.
		/// </summary>
		public long TicksPer100Samples
		{
			get
			{
				return m_TicksPer100Samples;
			}
			set
			{
				m_TicksPer100Samples = value;
			}
		}
		public long TicksForOneMilliSecond = 100000L;
		/// <summary>
		/// SetSampleIntervalTicks recomputes this as TicksForOneMilliSecond divided by the sample
		/// interval; 100000 / 2000 gives the default 50.
		/// </summary>
		public int SAMPLE_PER_MILLISECOND = 50;
		[NonSerialized]
		private Dictionary<int, long> m_ChannelSampleCount = null;
		public bool bIsChIndex_8_For_Functional = false;
		public bool bIsChIndex_3_For_Func_Vbus_Ctrl = false;
		public bool bAddFunctionalAssertionPacket = false;
		public double VbusZeroV_ADCCnt = 0;
		public bool IsOfflineVal = false;

		private RealTimeDataModule.HSADCRawVDPWRDecoder hsadcVDPWRDecoder;
		private RTDataChunk m_CurrentADCChunk;
		private int m_LastAccessedChunk = 0;
		public Dictionary<int, RTDataModel.RTDataViewModel> RTData;

		private long m_TicksPer100Samples = 640100L;

		/// <summary>
		/// Passed to System.Timers.Timer as an interval in milliseconds; it is read only in the
		/// constructor, so changing it later does not change the timer.
		/// </summary>
		public double LS_ADC_DECODE_TIMER = 10;
		/// <summary>
		/// Number of header bytes ahead of the payload; DecodeHSADCMultipleCapture skips this many
		/// bytes before it copies data.
		/// </summary>
		public int LSADC_BUF_LEN_HDR = 12;
		/// <summary>
		/// One-shot timer (AutoReset false); OnADCDecodeTimerElapsed re-arms it in its finally
		/// block, so decode passes never overlap.
		/// </summary>
		private Timer ADCDataDecodeTimer;
		/// <summary>
		/// CC_Multi_Decode clears these four flags when it dequeues a packet and sets this one once
		/// its queue is empty.
		/// </summary>
		public bool IsCompleted_CC_Decode;
		/// <summary>
		/// While true, LSADC_Multi_Decode returns without dequeuing, until a new CC packet clears
		/// it.
		/// </summary>
		public bool IsCompleted_LSADC_Decode;
		public bool IsCompleted_LSADC_Read;
		public bool IsEnabled_ADC_Read;

		public RealTimeDataModule.HSADCRawVDPWRDecoder HsadcVDPWRDecoder
		{
			get
			{
				return hsadcVDPWRDecoder;
			}
		}

		/// <summary>
		/// Header length of a multi-capture buffer; CheckStopStatus returns false for anything
		/// shorter.
		/// </summary>
		public int HSADC_MetaDataCnt = 20;
		/// <summary>
		/// Used as the offset where the timestamp begins and to place the 254 marker at
		/// HSADC_MetaDataCnt - HSADCCWCount, which is byte 16 with the defaults.
		/// </summary>
		public int HSADCCWCount = 4;
		public int m_retryCount = 30;

		[NonSerialized]
		public Dictionary<int, BRIVATRAWfm> m_DictBrivatraWmfSignalData = null;
		[NonSerialized]
		public Dictionary<int, BRIVATRAWfm> m_DictBrivatraWmfQDSignalData = null;
		/// <summary>
		/// Updated in the finally blocks of the LSADC decoders from the last stored chunk.
		/// </summary>
		private long m_LastADCTimeStamp = 0L;
		private long m_TotalCC_Cnt = 0L;
		private long m_TimeStamp = 0L;
		private bool m_LogEnabled = false;

		/// <summary>
		/// Get / Set High Speed Data
		/// </summary>
		public RTDataChunk HsadcData
		{
			get
			{
				return GetActiveController_HsadcData();
			}
			set
			{
				SetActiveController_HssdcData(value);
			}
		}

		/// <summary>
		/// Get / Set QD data available
		/// </summary>
		public List<RTDataChunk> QdDataStore
		{
			get
			{
				return GetActiveController_QdDataStore();
			}
			set
			{
				SetActiveController_QdDataStore(value);
			}
		}

		/// <summary>
		/// Get / Set High Speed Data available for a pattern
		/// </summary>
		public List<RTDataChunk> HsadcDataStore
		{
			get
			{
				return GetActiveController_HsadcDataStore();
			}
			set
			{
				SetActiveController_HsadcDataStore(value);
			}
		}

		/// <summary>
		/// Get / Set to enable or disable sniffer
		/// </summary>
		private bool enSniffer = true;
		public bool EnableSniffer
		{
			get
			{
				return enSniffer;
			}
			set
			{
				enSniffer = value;
			}
		}

		/// <summary>
		/// Get / Set Low Speed Data available for a pattern
		/// </summary>
		public List<RTDataChunk> AdcDataStore
		{
			get
			{
				return GetActiveController_AdcDataStore();
			}
			set
			{
				SetActiveController_AdcDataStore(value);
			}
		}

		/// <summary>
		/// The chunks of AdcDataStore (the name the plot and trace code use).
		/// </summary>
		public List<RTDataChunk> RTDataStore
		{
			get
			{
				return AdcDataStore;
			}
		}

		/// <summary>
		/// Get / Set Given data chunk.
		/// </summary>
		public RTDataChunk CurrentADCChunk
		{
			get
			{
				return GetActiveController_LssdcData();
			}
			set
			{
				SetActiveController_LssdcData(value);
			}
		}

		public List<RealTimeDataModule.CClinePktData> CCLinePktStore
		{
			get
			{
				return GetActiveController_CCPkts();
			}
		}

		public List<byte> Gen2RawDataBuffer
		{
			get
			{
				return Get_ActiveController_Gen2RawData();
			}
			set
			{
				Set_ActiveController_Gen2RawData(value);
			}
		}

		public List<byte> PrevBuffer
		{
			get
			{
				return Get_ActiveController_PrevReadRawData();
			}
			set
			{
				Set_ActiveController_PrevReadRawData(value);
			}
		}

		public bool IsPrevBufferPrinted
		{
			get
			{
				return Get_ActiveController_PrevReadRawData_LogStatus();
			}
			set
			{
				Set_ActiveController_PrevReadRawData_LogStatus(value);
			}
		}

		public bool IsPresBufferPrinted
		{
			get
			{
				return Get_ActiveController_PresReadRawData_LogStatus();
			}
			set
			{
				Set_ActiveController_PresReadRawData_LogStatus(value);
			}
		}

		public long LastADCTimeStamp
		{
			get
			{
				return m_LastADCTimeStamp;
			}
		}

		public int DMACntRead
		{
			get
			{
				return Get_ActiveController_ReadDmaCount();
			}
			set
			{
				Set_ActiveController_ReadDMACount(value);
			}
		}

		public int SubSamplingRatioHSADC = 0;
		public double LSADCSampleRate = 0;
		public RealTimeDataModule.HSADCHelper HSADCCfg = null;
		private long m_ExpectedTimeStampDiffrence = 0;
		public int HSADCReadCnt = 0;

		public int MovingAverageSize = 16;
		public int HSADCCurrentPatternDataCnt = 0;
		/// <summary>
		/// Its bytes are placed ahead of every payload in DecodeHSADCMultipleCapture; nothing shown
		/// here changes it.
		/// </summary>
		private List<byte> PartialMetaData = new List<byte>();
		public HSADCUserDat HSADCUserDef = HSADCUserDat.NONE;

		public HSADCDUTType HSADCDUTTy = HSADCDUTType.None;

		public HSADCVcVltLev HSADCVcLev = HSADCVcVltLev.None;

		private int m_DMAReadCount = 0;
		private int m_InvalidBuffCount = 0;
		private int m_InvalidTimestampCount = 0;

		///
		/// Constructor
		///
		public GRLRTDataManager(string strAppDataFolder = "")
		{
			LoadDefaultCalibration();
			m_CurrentADCChunk = null;
			m_ChannelSampleCount = new Dictionary<int, long>();
			m_DebugData = new SortedDictionary<long, DebugData>();
			m_StrSignalPlotFolderLoc = strAppDataFolder + "SignalFiles\\";
			HSADCReadCnt = 0;
			ADCDataDecodeTimer = new Timer(LS_ADC_DECODE_TIMER);
			ADCDataDecodeTimer.Elapsed += OnADCDecodeTimerElapsed;
			ADCDataDecodeTimer.Enabled = false;
			// With AutoReset off, each Enabled = true produces a single Elapsed event.
			ADCDataDecodeTimer.AutoReset = false;
			this.IsOfflineVal = false;
			IsCompleted_CC_Decode = true;
			IsCompleted_LSADC_Decode = false;
			IsCompleted_LSADC_Read = false;
			IsEnabled_ADC_Read = true;
		}

		/// <summary>
		/// Example: 2000 ticks gives 200000 ticks per 100 samples and 100000 / 2000 = 50 samples
		/// per millisecond. Integer division truncates, so 3000 gives 33, and 0 throws
		/// DivideByZeroException.
		/// </summary>
		public void SetSampleIntervalTicks(long sampleItervalTicks)
		{
			this.TicksPer100Samples = (sampleItervalTicks * 100);
			this.SAMPLE_PER_MILLISECOND = (int)(this.TicksForOneMilliSecond / sampleItervalTicks);
		}

		/// <summary>
		/// Reset All RTDataChunk
		/// </summary>
		public void ResetDataManager()
		{
			HSADCCfg = new RealTimeDataModule.HSADCHelper();
			Control_ADCTimer(false);
			m_LastAccessedChunk = 0;
			m_LastADCTimeStamp = 0L;
			ResetActiveController_AdcRawStore();
			ResetActiveController_RTDataModel();
			m_TotalCC_Cnt = 0;
			// This sets the private field; the CurrentADCChunk property used by the LSADC decoders
			// goes through the active controller instead.
			m_CurrentADCChunk = new RTDataChunk(0, 4000, 0);
			this.HsadcDataStore = new List<RTDataChunk>();
			if (hsadcVDPWRDecoder != null)
			{
				hsadcVDPWRDecoder.ResetBuffer();
			}
			m_DictBrivatraWmfSignalData = null;
			m_DictBrivatraWmfQDSignalData = null;
			m_ChannelSampleCount = new Dictionary<int, long>();
			HSADCCurrentPatternDataCnt = 0;
			IsOfflineVal = false;
			// Requires the active controller's Gen2 buffer to be non-null, and ResetSniffer below
			// must be assigned.
			this.Gen2RawDataBuffer.Clear();
			ResetSniffer();
			FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + " - End of Reset all RTDataChunk", DebLogIdentifier.NONE);
		}

		/// <summary>
		/// Every exception is caught and logged. A failure part way leaves hsadcVDPWRDecoder as it
		/// was, because it is created last; ResetDataManager null-checks it for that case.
		/// </summary>
		public void Initialize()
		{
			try
			{
				if (ResetSniffer != null)
				{
					ResetSniffer();
				}
				this.CurrentADCChunk = null;
				UpdateDefaultAdcStore();
				UpdateDefaultRTDataModel();
				hsadcVDPWRDecoder = new RealTimeDataModule.HSADCRawVDPWRDecoder();
			}
			catch (Exception e)
			{
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + e, DebLogIdentifier.NONE);
			}
		}

		/// <summary>
		/// The timer is paused first, then the four decoders run in parallel, each locking its own
		/// store. The finally block re-arms the timer even when a task throws, so the next pass
		/// starts only after this one ends.
		/// </summary>
		private async void OnADCDecodeTimerElapsed(Object source, ElapsedEventArgs e)
		{
			Control_ADCTimer(false);
			try
			{
				if (FWAppObj.FWHost.IsMultiControllerMode)
				{
					// Only the CC and LSADC decoders differ between modes; the QD and HSADC drains
					// are the same in both.
					Task isCCTask = Task.Run(() => CC_Multi_Decode());
					Task isLsAdcTask = Task.Run(() => LSADC_Multi_Decode());
					Task isQdTask = Task.Run(() => QD_Decode());
					Task isHsAdcTask = Task.Run(() => HSADC_Decode());
					await Task.WhenAll(isLsAdcTask, isCCTask, isQdTask, isHsAdcTask);
				}
				else
				{
					Task isCCTask = Task.Run(() => CC_Decode());
					Task isLsAdcTask = Task.Run(() => LSADC_Decode());
					Task isQdTask = Task.Run(() => QD_Decode());
					Task isHsAdcTask = Task.Run(() => HSADC_Decode());
					await Task.WhenAll(isLsAdcTask, isCCTask, isQdTask, isHsAdcTask);
				}
			}
			finally
			{
				Control_ADCTimer(true);
			}
		}

		/// <summary>
		/// Drains the HSADC queue until it is empty or the active controller has no queue. Each
		/// buffer goes to the VDPWR, multi-capture or plain decoder, checked in that order.
		/// </summary>
		private void HSADC_Decode()
		{
			while (true)
			{
				var q = GetActiveController_AdcRawData(RTDataModel.RTSignalType.HSADC);
				if (q != null)
				{
					RealTimeDataModule.AdcRawData bufferData = new RealTimeDataModule.AdcRawData(0, null);
					var isDequeueOperationSucceded = q.TryDequeue(out bufferData);
					if (isDequeueOperationSucceded)
					{
						// DecodeMetaDataHSADC_MultiCap can assign a new HsadcData while this lock
						// is still held on the earlier instance.
						lock (HsadcData)
						{
							if (FWAppObj.FWHost.AppReadmode == AppRegReadMode.VDPWR)
							{
								DecodeHSADCRawVDPWR(bufferData);
							}
							else
							{
								if (RealTimeDataModule.HSADCHelper.IsHSADCMultiCap)
								{
									DecodeHSADCMultipleCapture(bufferData);
								}
								else
									DecodeHSADCData(bufferData);
							}

						}
					}
					else
					{
						break;
					}
				}
				else
				{
					break;
				}
			}
		}

		/// <summary>
		/// Drains the QD queue the same way, decoding each buffer under a lock on the QD chunk
		/// list.
		/// </summary>
		private void QD_Decode()
		{
			while (true)
			{
				var q = GetActiveController_AdcRawData(RTDataModel.RTSignalType.QD);
				if (q != null)
				{
					RealTimeDataModule.AdcRawData bufferData = new RealTimeDataModule.AdcRawData(0, null);
					var isDequeueOperationSucceded = q.TryDequeue(out bufferData);
					if (isDequeueOperationSucceded)
					{
						lock (QdDataStore)
						{
							DecodeQdData(bufferData);
						}
					}
					else
					{
						break;
					}
				}
				else
				{
					break;
				}
			}
		}

		/// <summary>
		/// Same drain as CC_Decode; the timer handler starts CC_Decode or CC_Multi_Decode, not this
		/// method.
		/// </summary>
		public void CC_TraceFile_Decode()
		{
			while (true)
			{
				var q = GetActiveController_CCPktData();
				if (q != null)
				{
					RealTimeDataModule.CClinePktData ccLinePkt = new RealTimeDataModule.CClinePktData();
					var isDequeueOperationSucceded = q.TryDequeue(out ccLinePkt);
					if (isDequeueOperationSucceded)
					{
						lock (CCLinePktStore)
						{
							// Null packets are dequeued and dropped rather than stored.
							if (ccLinePkt != null)
							{
								CCLinePktStore.Add(ccLinePkt);
							}
						}
					}
					else
					{
						break;
					}
				}
				else
				{
					break;
				}
			}
		}

		public void CC_Decode()
		{
			while (true)
			{
				var q = GetActiveController_CCPktData();
				if (q != null)
				{
					RealTimeDataModule.CClinePktData ccLinePkt = new RealTimeDataModule.CClinePktData();
					var isDequeueOperationSucceded = q.TryDequeue(out ccLinePkt);
					if (isDequeueOperationSucceded)
					{
						lock (CCLinePktStore)
						{
							if (ccLinePkt != null)
							{
								CCLinePktStore.Add(ccLinePkt);
							}
						}
					}
					else
					{
						break;
					}
				}
				else
				{
					break;
				}
			}
		}

		/// <summary>
		/// The lock order is AdcDataStore, then CurrentADCChunk, the same order as in
		/// LSADC_Multi_Decode. For application types other than C2 and C2Gen2, buffers are dequeued
		/// and discarded.
		/// </summary>
		private void LSADC_Decode()
		{
			try
			{
				while (true)
				{
					var q = GetActiveController_AdcRawData(RTDataModel.RTSignalType.LSADC);
					if (q != null)
					{
						RealTimeDataModule.AdcRawData bufferData = new RealTimeDataModule.AdcRawData(0, null);
						var isDequeueOperationSucceded = q.TryDequeue(out bufferData);
						if (isDequeueOperationSucceded)
						{
							lock (AdcDataStore)
							{
								lock (this.CurrentADCChunk)
								{
									if (FWAppObj.FWHost.ApplicationType == AppType.C2)
									{
										DecodeLSADCRawData(bufferData);
										if (m_LogEnabled)
										{
											// Raw bytes are copied into the static debug list only
											// for C2, and only when logging is on.
											DebugData.m_RawData.Add(bufferData.RawByteArray.ToList());
										}
									}
									else if (FWAppObj.FWHost.ApplicationType == AppType.C2Gen2)
									{
										DecodeLSADCRawDataForC2Gen2(bufferData);
									}
								}
							}
						}
						else
						{
							break;
						}
					}
					else
					{
						break;
					}
				}
			}
			finally
			{
				// Runs even when decoding throws, so the last ADC timestamp and the CC packet
				// count reflect whatever was stored before the failure. The stores read null
				// while the active controller index has no data model (another controller's
				// index, or inside Initialize's reset of the models); nothing is taken then.
				List<RTDataChunk> adcStore = AdcDataStore;
				// Each value is read once into a local, so the null and count checks and the use
				// all see the same list.
				if (adcStore != null && adcStore.Count > 0 && adcStore.Last() != null)
					m_LastADCTimeStamp = adcStore.Last().TimeStamp;

				List<RealTimeDataModule.CClinePktData> ccStore = CCLinePktStore;
				if (ccStore != null && ccStore.Count > 0)
					m_TotalCC_Cnt = ccStore.Count;
			}
		}

		/// <summary>
		/// Each packet that arrives marks CC, LSADC decode and LSADC read as pending again, which
		/// lets the next LSADC_Multi_Decode run. An empty or missing queue marks CC decoding
		/// complete.
		/// </summary>
		public void CC_Multi_Decode()
		{
			while (true)
			{
				var q = GetActiveController_CCPktData();
				if (q != null)
				{
					RealTimeDataModule.CClinePktData ccLinePkt = new RealTimeDataModule.CClinePktData();
					var isDequeueOperationSucceded = q.TryDequeue(out ccLinePkt);
					if (isDequeueOperationSucceded)
					{
						IsCompleted_CC_Decode = false;
						IsCompleted_LSADC_Decode = false;
						IsCompleted_LSADC_Read = false;
						lock (CCLinePktStore)
						{
							if (ccLinePkt != null)
							{
								CCLinePktStore.Add(ccLinePkt);
							}
						}
						if (m_LogEnabled)
						{
							if (m_DebugData.ContainsKey(ccLinePkt.StartTick))
							{
							}
							else
							{
							}
						}
					}
					else
					{
						IsCompleted_CC_Decode = true;
						break;
					}
				}
				else
				{
					IsCompleted_CC_Decode = true;
					break;
				}
			}
		}

		/// <summary>
		/// Runs only while LSADC decoding is pending. After each decoded buffer it asks
		/// IsLSADCDecodeCompleted; once that is true, it drains the rest of the queue in an inner
		/// loop.
		/// </summary>
		private void LSADC_Multi_Decode()
		{
			try
			{
				if(IsCompleted_LSADC_Decode == false)
				{
					while (true)
					{
						var q = GetActiveController_AdcRawData(RTDataModel.RTSignalType.LSADC);
						if (q != null)
						{
							RealTimeDataModule.AdcRawData bufferData = new RealTimeDataModule.AdcRawData(0, null);
							var isDequeueOperationSucceded = q.TryDequeue(out bufferData);

							if (isDequeueOperationSucceded)
							{
								lock (AdcDataStore)
								{
									lock (this.CurrentADCChunk)
									{
										if (FWAppObj.FWHost.ApplicationType == AppType.C2)
										{
											DecodeLSADCRawData(bufferData);
											if (m_LogEnabled)
											{
												DebugData.m_RawData.Add(bufferData.RawByteArray.ToList());
											}
										}
										else if (FWAppObj.FWHost.ApplicationType == AppType.C2Gen2)
										{
											DecodeLSADCRawDataForC2Gen2(bufferData);
										}
									}
								}

								if (IsLSADCDecodeCompleted())
								{
									IsCompleted_LSADC_Read = true;
									// This inner drain always ends on an empty queue. LSADC
									// decoding is marked complete and the Gen2 buffer is cleared
									// only if the parallel CC task has already finished. Otherwise
									// the flag stays false and the next timer pass drains again.
									bool isDecodeCompleted = false;
									while (!isDecodeCompleted)
									{
										q = GetActiveController_AdcRawData(RTDataModel.RTSignalType.LSADC);
										if (q != null)
										{
											bufferData = new RealTimeDataModule.AdcRawData(0, null);
											isDequeueOperationSucceded = q.TryDequeue(out bufferData);

											if (isDequeueOperationSucceded)
											{
												lock (AdcDataStore)
												{
													lock (this.CurrentADCChunk)
													{
														if (FWAppObj.FWHost.ApplicationType == AppType.C2)
														{
															DecodeLSADCRawData(bufferData);
															if (m_LogEnabled)
															{
																DebugData.m_RawData.Add(bufferData.RawByteArray.ToList());
															}
														}
														else if (FWAppObj.FWHost.ApplicationType == AppType.C2Gen2)
														{
															DecodeLSADCRawDataForC2Gen2(bufferData);
														}
													}
												}
											}
											else
											{
												isDecodeCompleted = true;
												if (IsCompleted_CC_Decode)
												{
													IsCompleted_LSADC_Decode = true;
													Gen2RawDataBuffer.Clear();
												}
											}
										}
									}
								}
							}
							else
							{
								break;
							}
						}
						else
						{
							break;
						}
					}
				}
			}
			finally
			{
				// As in LSADC_Decode: no store while the active controller has no data model.
				List<RTDataChunk> adcStore = AdcDataStore;
				if (adcStore != null && adcStore.Count > 0 && adcStore.Last() != null)
					m_LastADCTimeStamp = adcStore.Last().TimeStamp;

				List<RealTimeDataModule.CClinePktData> ccStore = CCLinePktStore;
				if (ccStore != null && ccStore.Count > 0)
					m_TotalCC_Cnt = ccStore.Count;
			}
		}

		/// <summary>
		/// These Add methods run on the producer side: null or empty input is ignored, and data is
		/// dropped when the active controller has no queue.
		/// </summary>
		public void AddQdData(int count, byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				// Invalid data.
				return;
			}
			var q = GetActiveController_AdcRawData(RTDataModel.RTSignalType.QD);
			if (q != null)
			{
				q.Enqueue(new RealTimeDataModule.AdcRawData(count, data));
			}
		}

		public void AddRawHSADCData(int count, byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				// Invalid data.
				return;
			}
			var q = GetActiveController_AdcRawData(RTDataModel.RTSignalType.HSADC);
			if (q != null)
			{
				q.Enqueue(new RealTimeDataModule.AdcRawData(count, data));
			}
		}

		public void AddRawADCData(int count, byte[] data)
		{
			if (data == null || data.Length == 0)
			{
				// Invalid data.
				return;
			}
			var q = GetActiveController_AdcRawData(RTDataModel.RTSignalType.LSADC);
			if (q != null)
			{
				q.Enqueue(new RealTimeDataModule.AdcRawData(count, data));
			}
		}

		/// <summary>
		/// Null packets are rejected before they reach the queue.
		/// </summary>
		public void AddCCLinePkt(RealTimeDataModule.CClinePktData ccLinePkt)
		{
			if (ccLinePkt == null)
				return;

			var q = GetActiveController_CCPktData();
			if (q != null)
			{
				q.Enqueue(ccLinePkt);
			}
		}

		/// <summary>
		/// The first two bytes are a little-endian payload length; for example 0x10, 0x02 gives
		/// 0x0210 = 528. A length of zero returns after HSADCReadCnt has already been incremented.
		/// A 528-byte payload needs at least 540 bytes in all; it is taken from index 12 onward and
		/// appended after PartialMetaData. Short or null input throws, and the exception is caught
		/// and logged.
		/// </summary>
		private void DecodeHSADCMultipleCapture(RealTimeDataModule.AdcRawData chRawData)
		{
			try
			{
				HSADCReadCnt++;

				List<byte> rawData = chRawData.RawByteArray.ToList();
				int NoOfBytesRead = rawData[0];
				NoOfBytesRead |= rawData[1] << 8;
				if (NoOfBytesRead == 0)
				{
					return;
				}
				List<byte> TotalCapData = new List<byte>();
				TotalCapData.AddRange(PartialMetaData);
				if (rawData.Count < LSADC_BUF_LEN_HDR + NoOfBytesRead)
				{
					FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "Critical Error::: FWCnt:" + NoOfBytesRead + " ObtCnt:" + rawData.Count, DebLogIdentifier.NONE);
					return;
				}
				TotalCapData.AddRange(rawData.GetRange(LSADC_BUF_LEN_HDR, NoOfBytesRead));
				DecodeData_MultiCap(TotalCapData);
			}
			catch (Exception e)
			{
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + " - " + e, DebLogIdentifier.NONE);
			}
		}

		/// <summary>
		/// Returns true only when bytes 0 to 3 are all 255. The loop always runs, so the passed-in
		/// value never reaches the result. Fewer than four bytes throws, and the caller catches it.
		/// </summary>
		private bool CheckStartStatus(List<byte> MetaData, bool StFound)
		{
			for (int iIndex = 0; iIndex < 4; iIndex++)
			{
				if (MetaData[iIndex] != 255)
				{
					StFound = false;
					break;
				}
				else
				{
					StFound = true;
				}
			}
			return StFound;
		}

		/// <summary>
		/// With the defaults it reads bytes 17 to 19 and byte 16 (expected 254). A list shorter
		/// than HSADC_MetaDataCnt returns false without reading any bytes.
		/// </summary>
		private bool CheckStopStatus(List<byte> MetaData, bool SpFound)
		{
			if (MetaData.Count >= HSADC_MetaDataCnt)
			{
				for (int iIndex = HSADC_MetaDataCnt - 3; iIndex < HSADC_MetaDataCnt; iIndex++)
				{
					if (MetaData[iIndex] != 255)
					{
						SpFound = false;
						break;
					}
					else
					{
						SpFound = true;
					}
				}
				if (MetaData[HSADC_MetaDataCnt - HSADCCWCount] != 254)
				{
					SpFound = false;
				}
				else
					SpFound = true;
			}
			else
				SpFound = false;
			return SpFound;
		}

		/// <summary>
		/// The previous capture is saved before the header is parsed, but only if its timestamp is
		/// positive. The header needs both the start and stop markers. Otherwise it is logged as a
		/// critical error and HsadcData is left as it was.
		/// </summary>
		private void DecodeMetaDataHSADC_MultiCap(List<byte> readData)
		{
			try
			{
				if (HsadcData.TimeStamp > 0)
				{
					// Save the data
					SaveHSADCMultipCap();
				}
				bool StFound = false;
				StFound = CheckStartStatus(readData, StFound);
				bool SpFound = false;
				SpFound = CheckStopStatus(readData, SpFound);
				if (StFound && SpFound)
				{
					FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "HSADCMultiCap Total data count for current capture" + ": " + HSADCCurrentPatternDataCnt, DebLogIdentifier.NONE);
					// The count is logged before the reset, so it reports the capture that just
					// ended.
					HSADCCurrentPatternDataCnt = 0;
					long currTimeStamp = 0;
					int start = HSADCCWCount;
					int end = HSADCCWCount + 8;
					FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "HSADCMultiCap Decode time stamp", DebLogIdentifier.NONE);
					DecodeVal(readData, ref currTimeStamp, start, end);
					if (currTimeStamp <= 0)
					{
						// A non-positive timestamp is replaced with a fixed positive value, so the
						// next header still passes the TimeStamp > 0 check and saves this capture.
						currTimeStamp = 11111111;
						FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "HSADCMultiCap warning: TIME STAMP Value is less than 0", DebLogIdentifier.NONE);
					}
					HsadcData = new RTDataChunk(currTimeStamp, 0, 0);
					long userData = 0;
					start = 12;
					end = start + 4;
					FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "HSADCMultiCap Decode user data", DebLogIdentifier.NONE);
					// User data and VC level fall back to none before parsing, but HSADCDUTTy is
					// not reset. An unmatched byte 12 therefore keeps the previous DUT type.
					HSADCUserDef = HSADCUserDat.NONE;
					HSADCVcLev = HSADCVcVltLev.None;
					// Index 14 is the highest byte read: byte 14 is cast to the user-data enum,
					// byte 13 values 1 to 3 select Min, Mid or Max, and any other value leaves
					// None.
					if (readData.Count > 14)
					{
						HSADCUserDef = (HSADCUserDat)readData[14];
						if (readData[13] == 0x01)
						{
							HSADCVcLev = HSADCVcVltLev.Min;
						}
						else if (readData[13] == 0x02)
						{
							HSADCVcLev = HSADCVcVltLev.Mid;
						}
						else if (readData[13] == 0x03)
						{
							HSADCVcLev = HSADCVcVltLev.Max;
						}
						switch (readData[12])
						{
							case 0x03:
								HSADCDUTTy = HSADCDUTType.Prov;
								break;
							case 0x04:
								HSADCDUTTy = HSADCDUTType.DRP;
								break;
							case 0x00:
								HSADCDUTTy = HSADCDUTType.Cons;
								break;
							case 0x01:
								HSADCDUTTy = HSADCDUTType.CP;
								break;
							case 0x02:
								HSADCDUTTy = HSADCDUTType.PC;
								break;
							case 0x05:
							case 0x06:
								HSADCDUTTy = HSADCDUTType.Cable;
								break;
							default:
								break;
						}
					}
					else
					{
						FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "HSADCMultiCap Meta data:: WARNING::::: Insufficient header data", DebLogIdentifier.NONE);
					}
					FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "HSADCMultiCap Meta data:: " + "UserDat:" + HSADCUserDef + " Timestamp:" + currTimeStamp, DebLogIdentifier.NONE);
				}
				else
				{
					string data = readData.ConvertToString(20);
					FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, "HSADC Critical Error:::Header data " + data, DebLogIdentifier.NONE);
				}

			}
			catch (Exception e)
			{
				FWAppObj.FWHost.WriteToDebugLogger(DebugModeType.DEBUG, MethodBase.GetCurrentMethod().Name + " - " + e, DebLogIdentifier.NONE);
			}
		}
	}
}
