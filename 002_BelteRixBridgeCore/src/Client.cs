/*
 * Connects a bridge to a company-scoped REST API over HTTP. It reads the configuration, services,
 * printers, jobs and queue entries into in-memory lists, and posts printer, job and log data back.
 * Each API request builds a new HttpClient with the configured Basic, NTLM or OAuth2 credentials,
 * and the public methods block on these async calls using Task.Run and Wait. The public methods
 * catch their errors: they record a code and message in the shared ClientResult and return false,
 * null, a default or an empty list. URLs are built from the mutable Settings, so several methods
 * swap in the first known company ID and restore it afterwards. TestConnection is the call that
 * fills the company list those swaps depend on.
 */
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace BelteRix.Bridge.Core
{
	/// <summary>
	/// One instance holds mutable state that all calls share: the result, the fetched lists and the
	/// saved company ID. It also writes server values back into the Settings object it was given.
	/// </summary>
	public class Client
	{
		Settings _settings;
		/// <summary>
		/// Shared by every call. Lower-level helpers record HTTP and exception errors here, and
		/// callers may then overwrite them with a more general message. GetCompanies overwrites
		/// only while the code is still Unknown.
		/// </summary>
		ClientResult _result;
		/// <summary>
		/// Pairs each company id (key) with its display name, or with its name when the display
		/// name is empty. The first entry's key is the company swapped in whenever an ID is needed.
		/// </summary>
		List<KeyValuePair<string, string>> _companies;
		List<KeyValuePair<string, string>> _services;
		/// <summary>
		/// Runs parallel to _services: GetServices adds one entry per service code to each list, in
		/// the same order.
		/// </summary>
		List<KeyValuePair<string, Service>> _serviceObjects;
		List<Printer> _printers;
		List<Job> _jobs;
		/// <summary>
		/// The single save slot for SwitchCompanyID and RevertCompanyID. Null means nothing is
		/// saved, so a second switch before a revert overwrites the first saved value.
		/// </summary>
		string _holdingCompanyID;

		/// <summary>
		/// The log senders retry a 429 reply up to this many times, one second apart, so one post
		/// makes at most 11 attempts.
		/// </summary>
		const int Max429Retries = 10;

		// Constructors

		public Client(Settings settings)
		{
			_settings = settings;
			_result = new ClientResult();

			_companies = new List<KeyValuePair<string, string>>();
			_services = new List<KeyValuePair<string, string>>();
			_serviceObjects = new List<KeyValuePair<string, Service>>();
			_printers = new List<Printer>();
			_jobs = new List<Job>();
		}

		/// <summary>
		/// The given list is stored by reference, not copied, so TestConnection's Clear and later
		/// additions change the caller's list too.
		/// </summary>
		public Client(Settings settings, List<KeyValuePair<string, string>> companies)
		{
			_settings = settings;
			_result = new ClientResult();

			_companies = companies;
			_services = new List<KeyValuePair<string, string>>();
			_serviceObjects = new List<KeyValuePair<string, Service>>();
			_printers = new List<Printer>();
			_jobs = new List<Job>();
		}

		// Public Properties
		public ClientResult Result { get { return _result; } }
		/// <summary>
		/// These properties return the live lists, so callers see later refills and can change the
		/// contents directly.
		/// </summary>
		public List<KeyValuePair<string, string>> Companies { get { return _companies; } }
		public List<KeyValuePair<string, string>> Services { get { return _services; } }
		public List<KeyValuePair<string, Service>> ServiceObjects { get { return _serviceObjects; } }
		public List<Printer> Printers { get { return _printers; } }
		public List<Job> Jobs { get { return _jobs; } }

		/// <summary>
		/// These read straight from Settings, which GetConfiguration and GetServiceType overwrite
		/// with values from the server.
		/// </summary>
		public bool EnhancedMode { get { return _settings.EnhancedMode; } }
		public QueueType QueueType { get { return _settings.QueueType; } }
		public bool Enabled { get { return _settings.Enabled; } }
		public bool LogDebug { get { return _settings.LogDebug; } }
		public string BridgeVersion { get { return _settings.BridgeVersion; } }
		public JobDirection Direction { get { return _settings.Direction; } }

		// Public Methods

		public bool TestConnection()
		{
			// Everything is reset first so that a retest never mixes old companies, printers or
			// jobs with new ones. This is why the Get calls below pass clearFirst as false.
			_result.Clear();

			_companies.Clear();
			_services.Clear();
			_serviceObjects.Clear();
			_printers.Clear();
			_jobs.Clear();

			try
			{
				// Companies come first because the later steps build their URLs from the first
				// company's ID. An empty list ends the test as a failure.
				if (!GetCompanies())
					return false;

				if (_companies.Count() == 0)
					return false;

				//API is up and the user has security rigths to read from it
				_result.Set(ResultCode.Connected, true);

				//Next test the configuration and that the bridge is enabled and the right mode selected
				if (!GetConfiguration())
					return false;

				// The license update runs only when a tenant ID is set. It is waited on
				// synchronously, so its duration adds to the connection test.
				License license = new License();
				if (_settings.TenantID != null && _settings.TenantID.Length > 0)
					license.UpdateLicenseAsync(_settings.TenantID).Wait();

				//Next check the appripriate mode and if enhanced then we need the services
				if (_settings.EnhancedMode)
				{
					// Enhanced mode needs both a company and a service chosen in settings. Each
					// missing choice returns false with Connected as the code and a message for
					// the user, not a failure code.
					if (_settings.CompanyID == null || _settings.CompanyID.Length == 0)
						return _result.Set(ResultCode.Connected, "Connection to Business Central successful, but no company has been selected.\nPlease select a company to enable the enhanced mode features.", false);

					if (!GetServices())
						return false;

					if (_services.Count() == 0)
						return false;

					if (_settings.ServiceCode == null || _settings.ServiceCode.Length == 0)
						return _result.Set(ResultCode.Connected, "Connection to Business Central successful, but no service has been selected.\nPlease select a service to enable the enhanced mode features.", false);

					// Called for its side effect of setting Settings.Direction and
					// Settings.QueueType for the selected service; the returned value is not used
					// here.
					GetServiceType();

					//We have a service selected
					//Next get the printers for that service
					if (!GetPrinters(false))
						return false;

					//Next get the jobs for that service
					if (!GetJobs(false))
						return false;
				}
				else
				{
					//We need to set the first company ID that we got from Business Central in our settings in order to get the printers
					SwitchCompanyID(_companies.FirstOrDefault().Key);

					//Next get the printers for this first found company
					if (!GetPrinters(false))
					{
						// Standard mode probes printers under the first company. Both exits
						// restore the saved ID, so Settings.CompanyID ends as it started, except
						// that an unset ID comes back as an empty string.
						RevertCompanyID();
						return false;
					}

					RevertCompanyID();
				}

				// Configured is recorded only after every step for the active mode has passed.
				return _result.Set(ResultCode.Configured, true);
			}
			catch (Exception ex)
			{
				return ExtractExceptionErrorData(ex);
			}
		}

		/// <summary>
		/// Reads the company list through SendCompanyListRequest and appends one pair per non-null
		/// company. It never clears _companies itself, so TestConnection's earlier Clear is what
		/// prevents duplicates.
		/// </summary>
		bool GetCompanies()
		{
			try
			{
				// Task.Run with Wait turns the async request into a blocking call. A null result
				// means the request failed and has already recorded why.
				Task<string> task = Task.Run(async () => await SendCompanyListRequest());
				task.Wait();

				if (task.Result == null)
				{
					if (_result.Code == ResultCode.Unknown)           //The error has been set in lower level functions
						_result.Set(ResultCode.CompanyFailure, "The request for the list of companies failed when connecting to Business Central", false);

					return false;
				}

				string responseData = task.Result;

				if (responseData != null)
				{
					List<dynamic> companies = Support.ExtractObjectListFromAPIResultJson(responseData);

					if (companies != null)
					{
						foreach (dynamic company in companies)
						{
							if (company != null)
							{
								// Items are dynamic, so member access is bound at run time. A null
								// or empty displayName falls back to name for the shown text.
								if (company.displayName != null && company.displayName.Length > 0)
									_companies.Add(new KeyValuePair<string, string>(company.id, company.displayName));
								else
									_companies.Add(new KeyValuePair<string, string>(company.id, company.name));
							}
						}

						// Returns true even when no company was added; TestConnection checks the
						// count separately.
						return true;
					}

					return _result.Set(ResultCode.CompanyFailure, "No companies were received from Business Central", false);
				}

				return _result.Set(ResultCode.CompanyFailure, "No companies were received from Business Central", false);
			}
			catch (Exception ex)
			{
				return ExtractExceptionErrorData(ex);
			}
		}

		/// <summary>
		/// Loads the bridge configuration under the first company. It copies the mode, enabled
		/// flag, debug flag and bridge version into Settings, which later steps and the properties
		/// read.
		/// </summary>
		bool GetConfiguration()
		{
			try
			{
				//Default to the first found company
				SwitchCompanyID(_companies.FirstOrDefault().Key);

				Task<string> task = Task.Run(async () => await SendRequest(HttpMethod.Get, "configs", "application/json"));
				task.Wait();

				// The company ID is restored right after the request and before any result check,
				// so every return below leaves the ID as it was.
				RevertCompanyID();

				if (task.Result == null)
				{
					_result.Set(ResultCode.ConnectionFailure, "The request for the bridge configuration failed when connecting to Business Central", false);
					return false;
				}

				string responseData = task.Result;

				if (responseData != null)
				{
					API.Setup.Root root = JsonSerializer.Deserialize<API.Setup.Root>(responseData);

					if (root == null || root.value == null || root.value.Count() == 0)
					{
						_result.Set(ResultCode.ConnectionFailure, "No configuration data was received from Business Central", false);
						return false;
					}

					// Only the first configuration record is used; any further records are
					// ignored.
					API.Setup.Value configuration = root.value[0];

					// The mode is compared case-insensitively. Any value other than enhanced
					// switches enhanced mode off.
					if (configuration.mode.ToLower() == "enhanced")
						_settings.EnhancedMode = true;
					else
						_settings.EnhancedMode = false;

					_settings.Enabled = configuration.bridgeEnabled;
					_settings.LogDebug = configuration.logDebugData;
					_settings.BridgeVersion = configuration.bridgeVersion;

					return true;
				}

				return _result.Set(ResultCode.ConnectionFailure, "The request for the bridge configuration failed when connecting to Business Central", false);
			}
			catch (Exception ex)
			{
				return ExtractExceptionErrorData(ex);
			}
		}

		/// <summary>
		/// Requests the configuration with its services expanded. Each service of the first record
		/// becomes a display pair in _services and a Service object in _serviceObjects, both keyed
		/// by the service code.
		/// </summary>
		bool GetServices()
		{
			try
			{
				Task<string> task = Task.Run(async () => await SendRequest(HttpMethod.Get, "configs?$expand=services", "application/json"));
				task.Wait();

				if (task.Result == null)
				{
					_result.Set(ResultCode.ConfigurationFailure, "The request for the bridge services failed when connecting to Business Central", false);
					return false;
				}

				string responseData = task.Result;

				if (responseData != null)
				{
					API.Setup.Root root = JsonSerializer.Deserialize<API.Setup.Root>(responseData);

					if (root == null || root.value == null || root.value.Count() == 0)
						return _result.Set(ResultCode.ConfigurationFailure, "No bridge services data was received from Business Central", false);

					List<API.Setup.Service> services = root.value[0].services.ToList();

					if (services == null || services.Count() == 0)
						return _result.Set(ResultCode.ConfigurationFailure, "No bridge services data was received from Business Central", false);

					//The code is the key and also what is shown to the user
					foreach (API.Setup.Service service in services)
					{
						_services.Add(new KeyValuePair<string, string>(service.code, service.code));

						// Direction defaults to Outbound and type defaults to Print. Only the
						// words inbound and job, in any case, select the other value.
						JobDirection direction = JobDirection.Outbound;

						if (service.direction.ToLower() == "inbound")
							direction = JobDirection.Inbound;

						QueueType queueType = QueueType.Print;

						if (service.type.ToLower() == "job")
							queueType = QueueType.Job;

						Service newService = new Service
						{
							Code = service.code,
							Description = service.description,
							Direction = direction,
							Held = service.held,
							MaxDataSize = service.maxDataSize,
							ProcessingInterval = service.processingInterval,
							Type = queueType
						};

						_serviceObjects.Add(new KeyValuePair<string, Service>(service.code, newService));
					}

					return true;
				}

				return _result.Set(ResultCode.ConfigurationFailure, "The request for the bridge services failed when connecting to Business Central", false);
			}
			catch (Exception ex)
			{
				return ExtractExceptionErrorData(ex);
			}
		}

		/// <summary>
		/// Appends the printers of the first configuration record to _printers. With clearFirst
		/// false, the list and the result are kept, so two calls without clearing add every printer
		/// twice.
		/// </summary>
		public bool GetPrinters(bool clearFirst)
		{
			if (clearFirst)
			{
				_printers.Clear();
				_result.Clear();
			}

			try
			{
				Task<string> task = Task.Run(async () => await SendRequest(HttpMethod.Get, "configs?$expand=printers", "application/json"));
				task.Wait();

				if (task.Result == null)
				{
					_result.Set(ResultCode.ConnectionFailure, "The request for the printers failed when connecting to Business Central", false);
					return false;
				}

				string responseData = task.Result;

				if (responseData != null)
				{
					API.Setup.Root root = JsonSerializer.Deserialize<API.Setup.Root>(responseData);

					if (root == null || root.value == null || root.value.Count() == 0)
					{
						_result.Set(ResultCode.ConnectionFailure, "No configuration data was received from Business Central", false);
						return false;
					}

					API.Setup.Value configuration = root.value[0];

					if (configuration.printers == null)
						return _result.Set(ResultCode.ConnectionFailure, "No printer data was received from Business Central", false);

					List<API.Setup.Printer> printers = configuration.printers.ToList();

					if (printers == null)
						return _result.Set(ResultCode.ConnectionFailure, "No printer data was received from Business Central", false);

					if (printers.Count() == 0)
						//No printers is not an error
						return true;

					foreach (API.Setup.Printer printer in printers)
					{
						// The codebase may arrive as a name or as a number. For example, pdf and 1
						// both give PDF, and an unrecognised value stays ZPL.
						PrinterCodebase codebase = PrinterCodebase.ZPL;

						switch (printer.codebase.ToLower())
						{
							case "zpl":
							case "0":
								codebase = PrinterCodebase.ZPL;
								break;

							case "pdf":
							case "1":
								codebase = PrinterCodebase.PDF;
								break;

							case "sbpl":
							case "2":
								codebase = PrinterCodebase.SBPL;
								break;
						}

						_printers.Add(new Printer
						{
							ID = printer.id,
							ServiceCode = printer.serviceCode,
							Name = printer.name,
							Description = printer.description,
							Codebase = codebase,
							Payload = printer.payload,
							PaperSource = printer.paperSource,
							PaperKind = printer.paperKind,
							Units = printer.units,
							Height = printer.height,
							Width = printer.width,
							Enabled = printer.enabled,
							Landscape = printer.landscape,
							Online = printer.online,
							Status = printer.status,
							TestPrinter = printer.testPrinter,
							DefaultPaperSize = printer.defaultPaperSize
						});
					}

					return true;
				}

				return _result.Set(ResultCode.ConnectionFailure, "The request for the printers failed when connecting to Business Central", false);
			}
			catch (Exception ex)
			{
				return ExtractExceptionErrorData(ex);
			}
		}

		/// <summary>
		/// Follows the same flow as GetPrinters, but for jobs. Each record is mapped to a Job,
		/// given its time window and a next run time, then appended to _jobs.
		/// </summary>
		public bool GetJobs(bool clearFirst)
		{
			if (clearFirst)
			{
				_jobs.Clear();
				_result.Clear();
			}

			try
			{
				Task<string> task = Task.Run(async () => await SendRequest(HttpMethod.Get, "configs?$expand=jobs", "application/json"));
				task.Wait();

				if (task.Result == null)
				{
					_result.Set(ResultCode.ConnectionFailure, "The request for the jobs failed when connecting to Business Central", false);
					return false;
				}

				string responseData = task.Result;

				if (responseData != null)
				{
					API.Setup.Root root = JsonSerializer.Deserialize<API.Setup.Root>(responseData);

					if (root == null || root.value == null || root.value.Count() == 0)
					{
						_result.Set(ResultCode.ConnectionFailure, "No configuration data was received from Business Central", false);
						return false;
					}

					API.Setup.Value configuration = root.value[0];

					if (configuration.jobs == null)
						return _result.Set(ResultCode.ConnectionFailure, "No job data was received from Business Central", false);

					List<API.Setup.Job> jobs = configuration.jobs.ToList();

					if (jobs == null)
						return _result.Set(ResultCode.ConnectionFailure, "No job data was received from Business Central", false);

					if (jobs.Count() == 0)
						//No jobs has been set but this is not an error
						return true;

					foreach (API.Setup.Job job in jobs)
					{
						// Direction accepts a word or a number: inbound or 1 gives Inbound, and
						// anything else leaves Outbound.
						JobDirection direction = JobDirection.Outbound;

						switch (job.direction.ToLower())
						{
							case "outbound":
							case "0":
								direction = JobDirection.Outbound;
								break;

							case "inbound":
							case "1":
								direction = JobDirection.Inbound;
								break;
						}

						Job newJob = new Job();
						newJob.Code = job.code;
						newJob.ServiceCode = job.serviceCode;
						newJob.Direction = direction;
						newJob.Name = job.name;
						newJob.ProcessingCodeunitID = job.processingCodeunitID;
						newJob.ProcessingCodeunitName = job.processingCodeunitName;
						newJob.AssemblyName = job.assemblyName;
						newJob.ClassName = job.className;
						newJob.FileName = job.fileName;
						newJob.RecurringJob = job.recurringJob;
						newJob.NoOfSecondsBetweenRuns = job.noOfSecondsBetweenRuns;
						newJob.RunOnMondays = job.runOnMondays;
						newJob.RunOnTuesdays = job.runOnTuesdays;
						newJob.RunOnWednesdays = job.runOnWednesdays;
						newJob.RunOnThursdays = job.runOnThursdays;
						newJob.RunOnFridays = job.runOnFridays;
						newJob.RunOnSaturdays = job.runOnSaturdays;
						newJob.RunOnSundays = job.runOnSundays;
						newJob.Enabled = job.enabled;

						// The time is parsed by prefixing today's date, so 08:30:00 becomes today
						// at 08:30 and only the time of day is kept. Null, empty and 00:00:00 all
						// give TimeSpan.MinValue. A value that fails to parse leaves the Job's own
						// default.
						if (job.startingTime != null && job.startingTime.Length > 0 && job.startingTime != "00:00:00")
						{
							if (DateTime.TryParse(DateTime.Now.Date.ToString("yyyy-MM-dd") + 'T' + job.startingTime, out DateTime dt))
								newJob.StartingTime = dt.TimeOfDay;
						}
						else
							newJob.StartingTime = TimeSpan.MinValue;

						if (job.endingTime != null && job.endingTime.Length > 0 && job.endingTime != "00:00:00")
						{
							if (DateTime.TryParse(DateTime.Now.Date.ToString("yyyy-MM-dd") + 'T' + job.endingTime, out DateTime dt))
								newJob.EndingTime = dt.TimeOfDay;
						}
						else
							newJob.EndingTime = TimeSpan.MinValue;

						// SetNextRunDateTime is called only after all the schedule fields above
						// are filled in, and before the job is added.
						newJob.SetNextRunDateTime(true);

						_jobs.Add(newJob);
					}

					return true;
				}

				return _result.Set(ResultCode.ConnectionFailure, "The request for the jobs failed when connecting to Business Central", false);
			}
			catch (Exception ex)
			{
				return ExtractExceptionErrorData(ex);
			}
		}

		/// <summary>
		/// Posts all printers and all their paper sizes to syncPrinters in one JSON document built
		/// by string concatenation. A null or empty list returns true without sending any request.
		/// </summary>
		public bool SynchronisePrinters(List<Printer> printers)
		{
			_result.Clear();

			if (printers == null || printers.Count() == 0)
				return true;

			bool first = true;
			// The first flag places a comma between entries but never before the first one; it is
			// reset again for the paper size array.
			string jsonData = "{\r\n    \"printers\": [ ";

			try
			{
				foreach (Printer printer in printers)
				{
					string codebase = "ZPL";

					switch (printer.Codebase)
					{
						case PrinterCodebase.ZPL:
							codebase = "ZPL";
							break;

						case PrinterCodebase.PDF:
							codebase = "PDF";
							break;

						case PrinterCodebase.SBPL:
							codebase = "SBPL";
							break;
					}

					// String fields are cut by CheckStringLength (id 250, serviceCode 20, payload
					// 2048, defaultPaperSize 50) and then passed through JsonConvert.ToString,
					// which adds the quotes and escapes. Non-string fields are also written with
					// JsonConvert.ToString, and codebase is written as its literal name.
					string json = "{ \"id\": " + JsonConvert.ToString(CheckStringLength(printer.ID, 250)) + ", \"serviceCode\": " + JsonConvert.ToString(CheckStringLength(printer.ServiceCode, 20)) + ", \"description\": " + JsonConvert.ToString(CheckStringLength(printer.Description, 250)) + ", \"name\": " + JsonConvert.ToString(CheckStringLength(printer.Name, 250)) + ", \"codebase\": \"" + codebase + "\", \"payload\": " + JsonConvert.ToString(CheckStringLength(printer.Payload, 2048)) + ", \"paperSource\": " + JsonConvert.ToString(printer.PaperSource) + ", \"paperKind\": " + JsonConvert.ToString(printer.PaperKind) + ", \"units\": " + JsonConvert.ToString(printer.Units) + ", \"height\": " + JsonConvert.ToString(printer.Height) + ", \"width\": " + JsonConvert.ToString(printer.Width) + ", \"landscape\": " + JsonConvert.ToString(printer.Landscape) + ", \"online\": " + JsonConvert.ToString(printer.Online) + ", \"status\": " + JsonConvert.ToString(printer.Status) + ", \"defaultPaperSize\": " + JsonConvert.ToString(CheckStringLength(printer.DefaultPaperSize, 50)) + " }";

					if (first)
					{
						jsonData = jsonData + json;
						first = false;
					}
					else
						jsonData = jsonData + ", " + json;
				}

				// A fixed SP.CLEANUP entry for the configured service code is always added after
				// the real printers, so one printer gives the array [ printer, SP.CLEANUP ]. The
				// first flag decides whether this entry needs a leading comma.
				if (first)
					jsonData = jsonData + "{ \"id\": \"SP.CLEANUP\", \"serviceCode\": " + JsonConvert.ToString(_settings.ServiceCode) + ", \"description\": \"\", \"name\": \"SP.CLEANUP\", \"codebase\": \"ZPL\", \"payload\": \"\", \"paperSource\": \"Custom\", \"paperKind\": \"Custom\", \"units\": \"Millimeters\", \"height\": 0, \"width\": 0, \"landscape\": false, \"online\": false, \"status\": \"\" }";
				else
					jsonData = jsonData + ", { \"id\": \"SP.CLEANUP\", \"serviceCode\": " + JsonConvert.ToString(_settings.ServiceCode) + ", \"description\": \"\", \"name\": \"SP.CLEANUP\", \"codebase\": \"ZPL\", \"payload\": \"\", \"paperSource\": \"Custom\", \"paperKind\": \"Custom\", \"units\": \"Millimeters\", \"height\": 0, \"width\": 0, \"landscape\": false, \"online\": false, \"status\": \"\" }";

				jsonData = jsonData + "    ],\r\n";

				first = true;
				jsonData = jsonData + "    \"paperSizes\": [ ";

				// Paper sizes of all printers are flattened into one array in printer order.
				// Printers without sizes add nothing, so the array may be empty.
				foreach (Printer printer in printers)
				{
					foreach (Printer.PaperSize paperSize in printer.PaperSizes)
					{
						string json = "{ \"id\": " + JsonConvert.ToString(CheckStringLength(paperSize.ID, 250)) + ", \"code\" :" + JsonConvert.ToString(CheckStringLength(paperSize.Code, 50)) + ", \"name\": " + JsonConvert.ToString(CheckStringLength(paperSize.Name, 250)) + ", \"dimensions\": " + JsonConvert.ToString(CheckStringLength(paperSize.Dimensions, 50)) + ", \"width\": " + JsonConvert.ToString(paperSize.Width) + ", \"height\": " + JsonConvert.ToString(paperSize.Height) + " }";

						if (first)
						{
							jsonData = jsonData + json;
							first = false;
						}
						else
							jsonData = jsonData + ", " + json;
					}
				}

				jsonData = jsonData + "    ]\r\n";

				jsonData = jsonData + "}";

				// In standard mode the post goes to the first company, swapped in and restored
				// around the request. Enhanced mode uses the company already in Settings.
				if (!_settings.EnhancedMode)
					SwitchCompanyID(_companies.FirstOrDefault().Key);

				Task<string> task = Task.Run(async () => await SendRequest(HttpMethod.Post, "syncPrinters", "application/json", jsonData));
				task.Wait();

				if (!_settings.EnhancedMode)
					RevertCompanyID();

				// Only a null response is reported as failure; in that case SendRequest has
				// already recorded the error.
				if (task.Result == null)
					return false;

				return true;
			}
			catch (Exception ex)
			{
				return ExtractExceptionErrorData(ex);
			}
		}

		/// <summary>
		/// Posts only the id, serviceCode, online and status of each printer, under
		/// printerStatuses, to the same syncPrinters endpoint. No paper sizes or SP.CLEANUP entry
		/// are added.
		/// </summary>
		public bool UpdatePrinters(List<Printer> printers)
		{
			_result.Clear();

			if (printers == null || printers.Count() == 0)
				return true;

			bool first = true;
			string jsonData = "{\r\n    \"printerStatuses\": [ ";

			try
			{
				foreach (Printer printer in printers)
				{
					string json = "{ \"id\": " + JsonConvert.ToString(CheckStringLength(printer.ID, 250)) + ", \"serviceCode\": " + JsonConvert.ToString(CheckStringLength(printer.ServiceCode, 20)) + ", \"online\": " + JsonConvert.ToString(printer.Online) + ", \"status\": " + JsonConvert.ToString(printer.Status) + " }";

					if (first)
					{
						jsonData = jsonData + json;
						first = false;
					}
					else
						jsonData = jsonData + ", " + json;
				}

				jsonData = jsonData + "    ]\r\n";

				jsonData = jsonData + "}";

				if (!_settings.EnhancedMode)
					SwitchCompanyID(_companies.FirstOrDefault().Key);

				Task<string> task = Task.Run(async () => await SendRequest(HttpMethod.Post, "syncPrinters", "application/json", jsonData));
				task.Wait();

				if (!_settings.EnhancedMode)
					RevertCompanyID();

				if (task.Result == null)
					return false;

				return true;
			}
			catch (Exception ex)
			{
				return ExtractExceptionErrorData(ex);
			}
		}

		/// <summary>
		/// Posts each job's code, service code, direction, name, assembly, class and file name to
		/// syncJobs, truncated to the limits shown. It never swaps the company, so GetEndpointUrl
		/// uses Settings.CompanyID, or the first company when that is empty.
		/// </summary>
		public bool SynchroniseJobs(List<Job> jobs)
		{
			_result.Clear();

			if (jobs == null || jobs.Count() == 0)
				return true;

			bool first = true;
			string jsonData = "{\r\n    \"jobs\": [ ";

			try
			{
				foreach (Job job in jobs)
				{
					string direction = "Outbound";

					switch (job.Direction)
					{
						case JobDirection.Outbound:
							direction = "Outbound";
							break;

						case JobDirection.Inbound:
							direction = "Inbound";
							break;
					}

					string json = "{ \"code\": " + JsonConvert.ToString(CheckStringLength(job.Code, 20)) + ", \"serviceCode\": " + JsonConvert.ToString(CheckStringLength(job.ServiceCode, 20)) + ", \"direction\": \"" + direction + "\", \"name\": " + JsonConvert.ToString(CheckStringLength(job.Name, 250)) + ", \"assemblyName\": " + JsonConvert.ToString(CheckStringLength(job.AssemblyName, 250)) + ", \"className\": " + JsonConvert.ToString(CheckStringLength(job.ClassName, 250)) + ",\"fileName\": " + JsonConvert.ToString(CheckStringLength(job.FileName, 500)) + " }";

					if (first)
					{
						jsonData = jsonData + json;
						first = false;
					}
					else
						jsonData = jsonData + ", " + json;
				}

				jsonData = jsonData + "    ]\r\n";

				jsonData = jsonData + "}";

				Task<string> task = Task.Run(async () => await SendRequest(HttpMethod.Post, "syncJobs", "application/json", jsonData));
				task.Wait();

				if (task.Result == null)
					return false;

				return true;
			}
			catch (Exception ex)
			{
				return ExtractExceptionErrorData(ex);
			}
		}

		/// <summary>
		/// Finds the configured service code among the server's services and stores its direction
		/// and queue type in Settings. Both are reset to Outbound and Print first, so every early
		/// return, including a failed request or an exception, leaves these defaults.
		/// </summary>
		public QueueType GetServiceType()
		{
			_settings.Direction = JobDirection.Outbound;
			_settings.QueueType = QueueType.Print;

			if (_settings.ServiceCode == null || _settings.ServiceCode.Length == 0)
				return QueueType.Print;

			try
			{
				Task<string> task = Task.Run(async () => await SendRequest(HttpMethod.Get, "configs?$expand=services", "application/json"));
				task.Wait();

				if (task.Result == null)
					return QueueType.Print;

				string responseData = task.Result;

				if (responseData != null)
				{
					API.Setup.Root root = JsonSerializer.Deserialize<API.Setup.Root>(responseData);

					if (root == null || root.value == null || root.value.Count() == 0)
						return QueueType.Print;

					List<API.Setup.Service> services = root.value[0].services.ToList();

					if (services == null)
						return QueueType.Print;

					if (services.Count() == 0)
						return QueueType.Print;

					foreach (API.Setup.Service service in services)
					{
						// Codes match case-insensitively and the first match wins. A type other
						// than print or job returns Print, with QueueType still at its reset
						// value.
						if (service.code.ToLower() == _settings.ServiceCode.ToLower())
						{
							if (service.direction.ToLower() == "inbound")
								_settings.Direction = JobDirection.Inbound;
							else
								_settings.Direction = JobDirection.Outbound;

							switch (service.type.ToLower())
							{
								case "print":
									_settings.QueueType = QueueType.Print;
									return QueueType.Print;

								case "job":
									_settings.QueueType = QueueType.Job;
									return QueueType.Job;

								default:
									return QueueType.Print;
							}
						}
					}

					return QueueType.Print;
				}

				return QueueType.Print;
			}
			catch
			{
				return QueueType.Print;
			}
		}

		// Private Methods

		bool ExtractExceptionErrorData(Exception ex)
		{
			// Records the exception message under ResultCode.Exception. Callers return this value
			// directly as their own result.
			return _result.Set(ResultCode.Exception, string.Format("An exception was encountered: {0}", ex.Message), false);
		}

		/// <summary>
		/// Pulls the error code and message out of a JSON error body by searching the text rather
		/// than parsing it. The code parameter is always replaced:
		/// authentication_invalidcredentials becomes SecurityFailure, and any other code becomes
		/// Exception.
		/// </summary>
		bool ExtractBCErrorData(ResultCode code, string errorData, bool overrideExisting)
		{
			try
			{
				// Adding 7 skips the word code plus the three characters ":" of compact JSON, so
				// {"error":{"code":"X",...}} yields X up to its closing quote. A body without
				// these markers can throw here, and the catch then records an exception instead.
				string tempCode = errorData.Substring(errorData.IndexOf("code") + 7);
				tempCode = tempCode.Substring(0, tempCode.IndexOf('"'));

				switch (tempCode.ToLower())
				{
					case "authentication_invalidcredentials":
						code = ResultCode.SecurityFailure;
						break;

					default:
						code = ResultCode.Exception;
						break;
				}

				// Adding 10 likewise skips message":", so the text starts at the message itself.
				string tempMessage = errorData.Substring(errorData.IndexOf("message") + 10);

				int pos = tempMessage.IndexOf("AL stack trace") - 9;   //backup over '", ''

				// pos > 0 rejects a missing marker, because -1 minus the offset is negative. When
				// Correlation is present, its cut is set after the stack-trace cut and is the one
				// returned. With neither marker, the rest of the text is used with trailing braces
				// removed.
				if (pos > 0)
					_result.Set(code, tempMessage.Substring(0, pos), false);

				pos = tempMessage.IndexOf("Correlation") - 2;

				if (pos > 0)
					return _result.Set(code, tempMessage.Substring(0, pos), false);

				return _result.Set(code, tempMessage.TrimEnd('}'), false);
			}
			catch (Exception ex)
			{
				return ExtractExceptionErrorData(ex);
			}
		}

		/// <summary>
		/// Applies the configured credential type to one request. Basic adds a header; Windows puts
		/// NTLM credentials for the request URI on the handler; OAuth2 fetches a token and adds a
		/// Bearer header. An unknown type or a failed token request returns false, and the send
		/// methods then return null.
		/// </summary>
		bool AddAuthorization(HttpClientHandler handler, HttpRequestMessage request)
		{
			switch (_settings.CredentialType)
			{
				case CredentialType.Basic:
					// The header carries base64 of ASCII username:password. For example, user u
					// with password p gives u:p, which encodes to dTpw.
					request.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(_settings.Username + ":" + _settings.Password)));
					break;

				case CredentialType.Windows:
					CredentialCache cc = new CredentialCache();
					cc.Add(request.RequestUri, "NTLM", new NetworkCredential(_settings.Username, _settings.Password, _settings.Domain));
					// The handler is passed in because NTLM credentials are set on it rather than
					// on the request. This happens before SendAsync runs.
					handler.Credentials = cc;
					break;

				case CredentialType.OAuth2:
					// A new token is requested on every call, and .Result blocks the thread until
					// the token endpoint answers.
					if (GetOAuth2AccessToken().Result)
						request.Headers.Add("Authorization", "Bearer " + _settings.OAuth2Token);
					else
						return false;

					break;

				default:
					return false;
			}

			return true;
		}

		/// <summary>
		/// Sends one request without a body and maps the status. 200, 201, 204 and 302 return the
		/// body text, and 429 returns the marker string TooManyRequests. Any other status records
		/// the parsed error and returns null, and exceptions are recorded and also give null.
		/// </summary>
		async Task<string> SendRequest(HttpMethod method, string apiName, string accept)
		{
			try
			{
				HttpClientHandler handler = new HttpClientHandler();
				handler.PreAuthenticate = true;

				if (_settings.TrustAllCertificates)
				{
					handler.ClientCertificateOptions = ClientCertificateOption.Manual;
					handler.ServerCertificateCustomValidationCallback = (httpRequestMessage, cert, certChain, policyErrors) =>
					{
						return true;
					};
				}

				// A new client and handler are created for each request and disposed with the
				// using block. All handler settings are applied before the send.
				using (HttpClient client = new HttpClient(handler))
				{
					client.DefaultRequestHeaders.Clear();
					HttpRequestMessage request = new HttpRequestMessage(method, GetEndpointUrl() + apiName);
					request.Headers.Add("Accept", accept);

					if (!AddAuthorization(handler, request))
						return null;

					using (var response = await client.SendAsync(request))
					{
						string responseContent = await response.Content.ReadAsStringAsync();

						switch (response.StatusCode)
						{
							case HttpStatusCode.OK:
								return responseContent;

							case HttpStatusCode.Created:
								return responseContent;

							case HttpStatusCode.NoContent:
								return responseContent;

							case HttpStatusCode.Found:
								return responseContent;

							case (HttpStatusCode)429:
								return "TooManyRequests";
						}

						ExtractBCErrorData(ResultCode.Unknown, responseContent, true);
					}
				}
			}
			catch (Exception ex)
			{
				ExtractExceptionErrorData(ex);
			}

			return null;
		}

		/// <summary>
		/// Handles status codes the same way as the overload without a body. It sends jsonBody as
		/// UTF-8 application/json and adds If-Match: *, which matches whatever the server's current
		/// entity tag is.
		/// </summary>
		public async Task<string> SendRequest(HttpMethod method, string apiName, string accept, string jsonBody)
		{
			try
			{
				HttpClientHandler handler = new HttpClientHandler();
				handler.PreAuthenticate = true;

				if (_settings.TrustAllCertificates)
				{
					handler.ClientCertificateOptions = ClientCertificateOption.Manual;
					handler.ServerCertificateCustomValidationCallback = (HttpRequestMessage httpRequestMessage, System.Security.Cryptography.X509Certificates.X509Certificate2 cert,
																			System.Security.Cryptography.X509Certificates.X509Chain certChain, System.Net.Security.SslPolicyErrors policyErrors) =>
					{
						return true;
					};
				}

				using (HttpClient client = new HttpClient(handler))
				{
					var content = new StringContent(jsonBody, Encoding.UTF8, "application/json");

					client.DefaultRequestHeaders.Clear();
					HttpRequestMessage request = new HttpRequestMessage(method, GetEndpointUrl() + apiName);
					request.Content = content;
					request.Headers.Add("Accept", accept);
					request.Headers.Add("If-Match", "*");

					if (!AddAuthorization(handler, request))
						return null;

					using (var response = await client.SendAsync(request))
					{
						string responseContent = await response.Content.ReadAsStringAsync();

						switch (response.StatusCode)
						{
							case HttpStatusCode.OK:
								return responseContent;

							case HttpStatusCode.Created:
								return responseContent;

							case HttpStatusCode.NoContent:
								return responseContent;

							case HttpStatusCode.Found:
								return responseContent;

							case (HttpStatusCode)429:
								return "TooManyRequests";
						}

						ExtractBCErrorData(ResultCode.Unknown, responseContent, true);
					}
				}
			}
			catch (Exception ex)
			{
				ExtractExceptionErrorData(ex);
			}

			return null;
		}

		/// <summary>
		/// Lists companies from the standard API rather than the bridge path, deriving the base URL
		/// from GetEndpointUrl. Unlike SendRequest, it treats every status except 200 as failure,
		/// including 429, and passes the body to ExtractBCErrorData.
		/// </summary>
		async Task<string> SendCompanyListRequest()
		{
			string url = GetEndpointUrl();

			// The URL is cut after the last api, so the bridge path and company segment drop off:
			// .../production/api/prinenix/bridge/v1.0/companies(x)/ becomes
			// .../production/api/v2.0/companies. An empty company ID, as happens before any
			// company is loaded, therefore does not affect the result.
			int pos = url.LastIndexOf("api");

			if (pos > 0)
				url = url.Substring(0, pos + 3);

			if (!url.EndsWith("/"))
				url += "/";

			url += "v2.0/companies";

			//Add the tenant id if it has been provided
			if (url.ToLower().StartsWith("https://api.businesscentral.dynamics.com"))
				if (_settings.TenantID != null && _settings.TenantID.Length > 0)
					url += "?tenant=" + _settings.TenantID;

			try
			{
				HttpClientHandler handler = new HttpClientHandler();
				handler.PreAuthenticate = true;

				if (_settings.TrustAllCertificates)
				{
					handler.ClientCertificateOptions = ClientCertificateOption.Manual;
					handler.ServerCertificateCustomValidationCallback = (httpRequestMessage, cert, certChain, policyErrors) =>
					{
						return true;
					};
				}

				using (HttpClient client = new HttpClient(handler))
				{
					client.DefaultRequestHeaders.Clear();
					HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url);
					request.Headers.Add("Accept", "application/json");

					if (!AddAuthorization(handler, request))
						return null;

					using (var response = await client.SendAsync(request))
					{
						string responseContent = await response.Content.ReadAsStringAsync();

						if (response.StatusCode != HttpStatusCode.OK)
						{
							ExtractBCErrorData(ResultCode.ConnectionFailure, responseContent, true);

							return null;
						}

						return responseContent;
					}
				}
			}
			catch (Exception ex)
			{
				ExtractExceptionErrorData(ex);
				return null;
			}
		}

		/// <summary>
		/// Gets a client-credentials token for the tenant in Settings, using Username as the client
		/// id and Password as the client secret. The token and its expiry are stored in Settings.
		/// </summary>
		async Task<bool> GetOAuth2AccessToken()
		{
			using (HttpClient httpClient = new HttpClient())
			{
				Uri tokenEndpoint = new Uri("https://login.microsoftonline.com/{AadTenantId}/oauth2/v2.0/token".Replace("{AadTenantId}", _settings.TenantID));
				var formValues = new Dictionary<string, string>
				{
					{ "grant_type", "client_credentials" },
					{ "client_id", _settings.Username },
					{ "client_secret", _settings.Password },
					{ "scope", "https://api.businesscentral.dynamics.com/.default" }
				};

				var accessTokenRequest = new FormUrlEncodedContent(formValues);
				try
				{
					var response = await httpClient.PostAsync(tokenEndpoint, accessTokenRequest);

					// A 404 is recorded as SecurityFailure without reading the body. Other
					// failures are parsed for an error message.
					if (response.StatusCode == HttpStatusCode.NotFound)
						return _result.Set(ResultCode.SecurityFailure, false);

					var content = await response.Content.ReadAsStringAsync();

					string accessToken = string.Empty;
					int expiresIn = 0;

					if (response.IsSuccessStatusCode)
					{
						var document = JsonDocument.Parse(content);
						var root = document.RootElement;
						accessToken = root.GetProperty("access_token").GetString();
						expiresIn = root.GetProperty("expires_in").GetInt32();

						_settings.OAuth2Token = accessToken;
						// The expiry is local time plus expires_in; for example, 3599 seconds
						// gives just under an hour from now.
						_settings.OAuth2Expiry = DateTime.Now.AddSeconds(expiresIn);

						return true;
					}
					else
						return ExtractBCErrorData(ResultCode.SecurityFailure, content, true);
				}
				catch (Exception ex)
				{
					return ExtractExceptionErrorData(ex);
				}
			}
		}

		/// <summary>
		/// Builds the bridge base URL from Server, Environment and CompanyID, and on-premise URLs
		/// also carry the tenant. Server must end with a slash, because nothing is inserted after
		/// it. The interpolated part is lowercased, so Environment Production and company ABC
		/// appear as production and companies(abc). An on-premise Server keeps its case, while a
		/// hosted URL is lowercased in full.
		/// </summary>
		string GetEndpointUrl()
		{
			//If there is no company ID then default to the first found
			bool switchBackCompanyID = false;
			if (_settings.CompanyID == null || _settings.CompanyID.Length == 0)
			{
				// If a caller has already swapped a company in, CompanyID is set and no second
				// swap happens. Otherwise this swap and its revert use the single save slot.
				SwitchCompanyID(_companies.FirstOrDefault().Key);
				switchBackCompanyID = true;
			}

			string url = string.Empty;

			if (IsOnPremise())
				url = _settings.Server + $"{_settings.TenantID}/{_settings.Environment}/api/prinenix/bridge/v1.0/companies({_settings.CompanyID})/".ToLower();
			else
				url = $"{_settings.Server}{_settings.Environment}/api/prinenix/bridge/v1.0/companies({_settings.CompanyID})/".ToLower();

			if (switchBackCompanyID)
				RevertCompanyID();

			return url;
		}

		bool IsOnPremise()
		{
			// Any server not starting with the hosted API address, compared case-insensitively,
			// counts as on-premise, including an empty string.
			if (_settings.Server.ToLower().StartsWith("https://api.businesscentral.dynamics.com"))
				return false;

			return true;
		}

		void SwitchCompanyID(string companyID)
		{
			// A null current ID is saved as an empty string. A null argument, which FirstOrDefault
			// gives when no company is loaded, leaves CompanyID null.
			_holdingCompanyID = _settings.CompanyID ?? string.Empty;
			_settings.CompanyID = companyID;
		}

		void RevertCompanyID()
		{
			// The saved ID is restored once and the slot is emptied, so a second revert, or a
			// revert with nothing saved, changes nothing.
			if (_holdingCompanyID != null)
			{
				_settings.CompanyID = _holdingCompanyID;
				_holdingCompanyID = null;
			}
		}

		/// <summary>
		/// Posts general log entries to logs, or to companyLogs in enhanced mode, blocking until
		/// done. Each 429 marker causes a one-second wait and a retry. After Max429Retries retries
		/// the loop stops without reporting an error, and any other response ends the loop at once.
		/// </summary>
		public void SendSystemLogs(LogEntries log, bool clear)
		{
			string? callUrl;

			if (log.Logs().Count == 0)
				return;

			try
			{
				string? jsonBody = PrepareSystemLogJson(log);

				callUrl = "logs";

				if (_settings.EnhancedMode)
					callUrl = "companyLogs";

				int retryCount = 0;

				//Make this a synchronous call or we will have weird behaviour - large log files and similar issues
				while (true)
				{
					Task<string> task = Task.Run(async () => await SendRequest(HttpMethod.Post, callUrl, "application/json", jsonBody));
					task.Wait();
					if (task.Result == "TooManyRequests")
					{
						retryCount++;
						if (retryCount > Max429Retries)
							break;

						Task.Delay(TimeSpan.FromSeconds(1)).Wait();
					}
					else
						break;
				}

				// When clear is set, the logs are cleared after the loop whatever the outcome was.
				if (clear)
					log.Logs().Clear();
			}
			catch (Exception ex)
			{
				// Clearing happens before AddError, so the new error entry remains for the next
				// send.
				if (clear)
					log.Logs().Clear();

				log.AddError(new EventId(201), LogEvents.EventDescription(201, ex.ToString()));
			}
		}

		/// <summary>
		/// Follows the same send-and-retry flow as SendSystemLogs, but the body also carries the
		/// queue entry id and a final status from PrepareLogJson. Exceptions are logged as event
		/// 202.
		/// </summary>
		public void SendJobLogs(LogEntries log, BigInteger queueID, QueueType type, bool completedOkay, bool clear)
		{
			string? callUrl;

			if (log.Logs().Count == 0)
				return;

			try
			{
				string? jsonBody = PrepareLogJson(log, queueID, type, completedOkay);

				callUrl = "logs";

				if (_settings.EnhancedMode)
					callUrl = "companyLogs";

				int retryCount = 0;

				//Make this a synchronous call or we will have weird behaviour - large log files and similar issues
				while (true)
				{
					Task<string> task = Task.Run(async () => await SendRequest(HttpMethod.Post, callUrl, "application/json", jsonBody));
					task.Wait();
					if (task.Result == "TooManyRequests")
					{
						retryCount++;
						if (retryCount > Max429Retries)
							break;

						Task.Delay(TimeSpan.FromSeconds(1)).Wait();
					}
					else
						break;
				}

				if (clear)
					log.Logs().Clear();
			}
			catch (Exception ex)
			{
				if (clear)
					log.Logs().Clear();

				log.AddError(new EventId(202), LogEvents.EventDescription(202, ex.ToString()));
			}
		}

		/// <summary>
		/// Builds the job log document. id and relatedID are the queue id, status depends on
		/// completedOkay and type, and result carries the last entry's message. Each entry becomes
		/// an object in logEntries, or in companyLogEntries with a serviceCode in enhanced mode.
		/// Returns an empty string when PrepareLogs yields nothing.
		/// </summary>
		string PrepareLogJson(LogEntries log, BigInteger queueID, QueueType type, bool completedOkay)
		{
			var logEntries = log.PrepareLogs();

			if (logEntries.Count() == 0)
				return string.Empty;

			string resultData = string.Empty;
			// The result field reflects only the last prepared entry, after the service code is
			// stripped from it.
			LogEntry? lastEntry = logEntries.LastOrDefault();

			//The result data is the last log message
			if (lastEntry == null || lastEntry.Message == null)
				resultData = string.Empty;
			else
				resultData = lastEntry.Message;

			//Strip the service code from the last log message
			resultData = StripServiceCodeFromLogMessage(resultData);

			var jsonData = new StringBuilder();
			jsonData.Append("{ \"id\": ");
			jsonData.Append(queueID.ToString());

			if (_settings.EnhancedMode)
			{
				jsonData.Append(", \"serviceCode\": \"");
				jsonData.Append(Configuration.Service.Code);
				jsonData.Append("\"");
				jsonData.Append(", \"relatedID\": ");
				jsonData.Append(queueID.ToString());
			}
			else
			{
				jsonData.Append(", \"relatedID\": ");
				jsonData.Append(queueID.ToString());
			}

			jsonData.Append(", \"status\": \"");

			// Success writes Printed for print queues and Complete for job and system queues. Any
			// failure writes Error, whatever the type.
			if (completedOkay)
			{
				switch (type)
				{
					case QueueType.Print:
						jsonData.Append("Printed");
						break;

					case QueueType.Job:
						jsonData.Append("Complete");
						break;

					case QueueType.System:
						jsonData.Append("Complete");
						break;
				}
			}
			else
				jsonData.Append("Error");

			if (resultData == string.Empty)
				jsonData.Append("\", \"isBase64\": false, \"result\": \"\"");
			else
			{
				// A non-empty result is always sent as base64. A base64 last entry is copied as it
				// is, and plain text is encoded first.
				jsonData.Append("\", \"isBase64\": true,");

				//The notification subscriber expects the result to be base64 encoded if isBase64 is true otherwise it is passed though as string
				jsonData.Append(" \"result\": \"");
				if (lastEntry.IsBase64)
					jsonData.Append(resultData);
				else
					jsonData.Append(Support.ConvertToBase64(resultData));
			}

			if (_settings.EnhancedMode)
				jsonData.Append("\", \"companyLogEntries\": [ ");
			else
				jsonData.Append("\", \"logEntries\": [ ");

			bool first = true;

			foreach (LogEntry entry in logEntries)
			{
				if (first)
					first = false;
				else
					jsonData.Append(", ");

				jsonData.Append("{ \"eventID\": ");
				jsonData.Append(entry.EventId.ToString());
				jsonData.Append(", \"level\": \"");

				switch (entry.Type)
				{
					case LogEntryType.Debug:
						jsonData.Append("Debug");
						break;

					case LogEntryType.Information:
						jsonData.Append("Information");
						break;

					case LogEntryType.Warning:
						jsonData.Append("Warning");
						break;

					case LogEntryType.Error:
						jsonData.Append("Error");
						break;
				}

				jsonData.Append("\", \"createdDateTime\": \"");
				// Timestamps are converted to UTC and written in the round-trip o format with the
				// invariant culture, so the output does not depend on the machine's locale or time
				// zone.
				jsonData.Append(entry.CreatedDateTime.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture));

				jsonData.Append("\", \"isBase64\": ");
				if (entry.IsBase64)
					jsonData.Append("true");
				else
					jsonData.Append("false");

				jsonData.Append(", \"message\": \"");
				// Base64 messages are decoded, stripped of the service code and re-encoded, so the
				// stripping works on the readable text. Plain messages are stripped and then
				// escaped by JsonEncodedText, which also escapes quotes and characters such as <.
				if (entry.IsBase64)
				{
					string tempMessage = Support.ConvertFromBase64(entry.Message);
					tempMessage = StripServiceCodeFromLogMessage(tempMessage);
					jsonData.Append(Support.ConvertToBase64(tempMessage));
				}
				else
					jsonData.Append(JsonEncodedText.Encode(StripServiceCodeFromLogMessage(entry.Message)).ToString());

				jsonData.Append("\" }");
			}

			jsonData.Append(" ] }");

			return jsonData.ToString();
		}

		/// <summary>
		/// Uses the same entry format as PrepareLogJson, but id and relatedID are fixed at 0 and
		/// there are no status or result fields.
		/// </summary>
		string PrepareSystemLogJson(LogEntries log)
		{
			var logEntries = log.PrepareLogs();

			if (logEntries.Count() == 0)
				return string.Empty;

			var jsonData = new StringBuilder();
			jsonData.Append("{ \"id\": 0");

			if (_settings.EnhancedMode)
			{
				jsonData.Append(", \"serviceCode\": \"");
				jsonData.Append(Configuration.Service.Code);
				jsonData.Append("\"");
				jsonData.Append(", \"relatedID\": 0");
				jsonData.Append(", \"companyLogEntries\": [ ");
			}
			else
			{
				jsonData.Append(", \"relatedID\": 0");
				jsonData.Append(", \"logEntries\": [ ");
			}

			bool first = true;

			foreach (LogEntry entry in logEntries)
			{
				if (first)
					first = false;
				else
					jsonData.Append(", ");

				jsonData.Append("{ \"eventID\": ");
				jsonData.Append(entry.EventId.ToString());
				jsonData.Append(", \"level\": \"");

				switch (entry.Type)
				{
					case LogEntryType.Debug:
						jsonData.Append("Debug");
						break;

					case LogEntryType.Information:
						jsonData.Append("Information");
						break;

					case LogEntryType.Warning:
						jsonData.Append("Warning");
						break;

					case LogEntryType.Error:
						jsonData.Append("Error");
						break;
				}

				jsonData.Append("\", \"createdDateTime\": \"");
				jsonData.Append(entry.CreatedDateTime.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture));

				jsonData.Append("\", \"isBase64\": ");
				if (entry.IsBase64)
					jsonData.Append("true");
				else
					jsonData.Append("false");

				jsonData.Append(", \"message\": \"");
				if (entry.IsBase64)
				{
					string tempMessage = Support.ConvertFromBase64(entry.Message);
					tempMessage = StripServiceCodeFromLogMessage(tempMessage);
					jsonData.Append(Support.ConvertToBase64(tempMessage));
				}
				else
					jsonData.Append(JsonEncodedText.Encode(StripServiceCodeFromLogMessage(entry.Message)).ToString());

				jsonData.Append("\" }");
			}

			jsonData.Append(" ] }");

			return jsonData.ToString();
		}

		private string StripServiceCodeFromLogMessage(string message)
		{
			//The bridge can span service codes so strip the active service code from any log message
			//The receiver will add it back in again if required
			if (_settings.EnhancedMode)
				return message;

			// Only a code surrounded by single quotes and spaces is removed: Job 'OUT1' started
			// becomes Job started. A code at the start or end of the message, or one without
			// quotes, stays.
			return message.Replace($" '{Configuration.Service.Code}' ", " ");
		}

		/// <summary>
		/// Reads pending queue entries from queue or, in enhanced mode, from companyQueue filtered
		/// by the current service code. A 429, an empty or failed response, or any exception
		/// returns an empty list, so an empty result does not distinguish a failure from an empty
		/// queue.
		/// </summary>
		public List<Queue> GetQueueEntries()
		{
			string? callUrl;
			List<Queue> queueEntries = new List<Queue>();

			try
			{
				callUrl = "queue";

				if (_settings.EnhancedMode)
					callUrl = "companyQueue?$filter=service eq '" + (Configuration.Service.Code ?? string.Empty).Replace("'", "''") + "'";

				Task<string> task = Task.Run(async () => await SendRequest(HttpMethod.Get, callUrl, "application/json"));
				task.Wait();
				string responseData = task.Result;
				if (task.Result == "TooManyRequests")
					return queueEntries;

				if (responseData != null && responseData.Length > 0)
				{
					API.Queue.Root root = JsonSerializer.Deserialize<API.Queue.Root>(responseData);

					if (root == null || root.value == null || root.value.Count() == 0)
						return queueEntries;

					List<API.Queue.Value> queue = root.value.ToList();

					if (queue == null || queue.Count() == 0)
						return queueEntries;

					foreach (API.Queue.Value entry in queue)
					{
						Queue queueEntry = new Queue();
						queueEntry.ID = entry.id;
						queueEntry.Service = entry.service;
						queueEntry.Type = queueEntry.ParseJobType(entry.type);
						// A null or empty code is normalised to an empty string; the other fields
						// are copied as received.
						if ((entry.code != null) && (entry.code.Length > 0))
							queueEntry.Code = entry.code;
						else
							queueEntry.Code = string.Empty;
						queueEntry.Printer = entry.printer;
						queueEntry.Codebase = entry.codebase;
						queueEntry.Filename = entry.filename;
						queueEntry.UserId = entry.userid;
						queueEntry.DataIsBase64 = entry.dataisBase64;
						queueEntry.Data = entry.data;

						queueEntries.Add(queueEntry);
					}
				}

				return queueEntries;
			}
			catch
			{
				return queueEntries;
			}
		}

		/// <summary>
		/// Posts new queue entries and returns the queue id found in the response, or 0 on any
		/// failure. The id is cut from the raw text: adding 9 skips queueID and the two characters
		/// ":, so "queueID":42, gives 42. The value must be followed by a comma, and a quoted or
		/// non-numeric value gives 0.
		/// </summary>
		public int CreateInboundJobQueueEntry(string jsonBody, LogEntries log, LogEntries systemLog)
		{
			try
			{
				Task<string> task = Task.Run(async () => await SendRequest(HttpMethod.Post, "createQueueEntries", "application/json", jsonBody));
				task.Wait();

				string responseData = task.Result;
				if (responseData.Contains("queueID"))
				{
					string strQueueID = responseData.Substring(responseData.IndexOf("queueID") + 9);
					strQueueID = strQueueID.Substring(0, strQueueID.IndexOf(","));

					int queueID = 0;

					if (int.TryParse(strQueueID, out queueID))
						return queueID;

					return 0;
				}

				// A response without queueID is logged to the system log as event 411. An
				// exception, including one from a null response, is logged as event 412.
				systemLog.AddError(new EventId(411), LogEvents.EventDescription(411, responseData));
				return 0;
			}
			catch (Exception ex)
			{
				systemLog.AddError(new EventId(412), LogEvents.EventDescription(412, ex.ToString()));
				return 0;
			}
		}

		/// <summary>
		/// Returns null as an empty string and cuts longer input to its first maxLength UTF-16
		/// characters; for example, a 300-character id with limit 250 keeps 250.
		/// </summary>
		public string CheckStringLength(string input, int maxLength)
		{
			if (input == null)
				return string.Empty;

			if (input.Length > maxLength)
				return input.Substring(0, maxLength);

			return input;
		}
	}
}
