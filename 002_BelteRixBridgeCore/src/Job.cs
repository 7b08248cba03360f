namespace BelteRix.Bridge.Core;

/// <summary>
/// Represents a job with its properties.
/// </summary>
public class Job
{
    /// <summary>
    /// this code that represents this job
    /// </summary>
    public string Code { get; set; }

    /// <summary>
    /// this is the code of the Service to which this job belongs to
    /// </summary>
    public string ServiceCode { get; set; }

    /// <summary>
    /// this is the direction (inbound / outbound) of the job
    /// </summary>
    public JobDirection Direction { get; set; }

    /// <summary>
    /// this is the name of the job
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// this is the codeunit ID to be processed
    /// </summary>
    public int ProcessingCodeunitID { get; set; }

    /// <summary>
    /// this is the codeunit name to be processed
    /// </summary>
    public string ProcessingCodeunitName { get; set; }

    /// <summary>
    /// this is the name of the assembly (DLL) containing the PlugIn
    /// </summary>
    public string AssemblyName { get; set; }

    /// <summary>
    /// this is the name of the class that is the PlugIn
    /// </summary>
    public string ClassName { get; set; }

    /// <summary>
    /// this is the name of the file containing job definitions
    /// </summary>
    public string FileName { get; set; }

    /// <summary>
    /// if the job is a recurring job or not.
    /// </summary>
    public bool RecurringJob { get; set; }

    /// <summary>
    /// this is the number of seconds between each run of this job
    /// </summary>
    public int NoOfSecondsBetweenRuns { get; set; }

    /// <summary>
    /// if the job is to be run on mondays
    /// </summary>
    public bool RunOnMondays { get; set; }

    /// <summary>
    /// if the job is to be run on tuesdays
    /// </summary>
    public bool RunOnTuesdays { get; set; }

    /// <summary>
    /// if the job is to be run on wednesdays
    /// </summary>
    public bool RunOnWednesdays { get; set; }

    /// <summary>
    /// if the job is to be run on thursdays
    /// </summary>
    public bool RunOnThursdays { get; set; }

    /// <summary>
    /// if the job is to be run on fridays
    /// </summary>
    public bool RunOnFridays { get; set; }

    /// <summary>
    /// if the job is to be run on saturdays
    /// </summary>
    public bool RunOnSaturdays { get; set; }

    /// <summary>
    /// if the job is to be run on sundays
    /// </summary>
    public bool RunOnSundays { get; set; }

    /// <summary>
    /// this is the start time at which this job should be run - local time
    /// </summary>
    public TimeSpan StartingTime { get; set; }

    /// <summary>
    /// this is the end time defining until what time this job run again - local time
    /// </summary>
    public TimeSpan EndingTime { get; set; }

    /// <summary>
    /// Next Run Date and Time for the job in local time.
    /// </summary>
    public DateTime NextRunDateTime { get; set; }

    /// <summary>
    /// if the job is not enabled, it won't run
    /// </summary>
    public bool Enabled { get; set; }

    /// <summary>
    /// Method - Parses a string and returns the job direction
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public JobDirection ParseDirection(string data)
    {
        // returns the job direction based on the passed data

        if (data.ToLower() == "outbound")
        {
            // Only "outbound", in any letter case, maps to Outbound; anything else, including an
            // empty string, falls back to Inbound. A null argument throws on ToLower().
            return JobDirection.Outbound;
        }
        else
        {
            return JobDirection.Inbound;
        }
    }

    /// <summary>
    /// Method - Calculates and sets the next run date and time along with the NextRunDateTime object
    /// </summary>
    /// <param name="initialCalculation"></param>
    /// <returns></returns>
    public DateTime SetNextRunDateTime(bool initialCalculation)
    {
        // this will calculate and return the next date and time at which this job should run
        // inputs - inital calculation tells us we are calclulating the first instance of this job

        if (RecurringJob == false)
        {
            // this is not a recurring job, therefore it will only run once.
            // set the next run time and date using a max value so that it cant ever run...
            NextRunDateTime = DateTime.MaxValue;
            // A non-recurring job is parked at DateTime.MaxValue, so any "now >= NextRunDateTime"
            // test can never fire for it again.
            return NextRunDateTime;
        }

        // first of all, check to see if the "noOfSecondsBetweenRuns" has been set to Zero.
        // If it has been, then reset it to one. Zero would cause an infinite loop.
        if (NoOfSecondsBetweenRuns == 0)
        {
            // Zero seconds would schedule the next run at the same instant. Only zero is replaced
            // here; the value is written back to the job.
            NoOfSecondsBetweenRuns = 1;
        }

        // Setup the Next Run Date and Time using the current date and time as the default.
        DateTime nextRunDateTime = DateTime.Now;

        // if this is not an initial calculation then we will use the "NoOfSecondsBetweenRuns" to support
        // the logic around when this job should be done next time.
        if (initialCalculation == false)
        {
            // before we set on this pathway, let's see if we can't just jump ahead the amount of
            // time specified by the job without losing the focus too much..
            nextRunDateTime = DateTime.Now.AddSeconds(NoOfSecondsBetweenRuns);
        }

        // we can actually stop right here if the context is right...
        // check if we can even run now.
        if (IsNextRunDateValid(nextRunDateTime, true))
        {
            // found it... a candidate before the starting time waits for it.
            if (nextRunDateTime.TimeOfDay < StartingTime)
                nextRunDateTime = nextRunDateTime.Date.Add(StartingTime);
            NextRunDateTime = nextRunDateTime;
            // Today's slot is accepted only if today is an enabled day and the candidate is still
            // before EndingTime.
            return NextRunDateTime;
        }

        // so first of all we are going to work out the day of the week.
        DayOfWeek currentDayOfWeek = DateTime.Now.DayOfWeek;

        // increment the day of the week to start searching forwards of the current day
        currentDayOfWeek += 1;

        // check to see if we have reached the end of the week.
        if (currentDayOfWeek > DayOfWeek.Saturday) { currentDayOfWeek = DayOfWeek.Sunday; }

        // let's go...

        // set some basic variables.
        DayOfWeek workingDayOfWeek = currentDayOfWeek;
        // The loop only counts seven steps; dayPointer is never read as a real weekday, so going
        // past Saturday in the enum is harmless.
        DayOfWeek searchEndingDay = currentDayOfWeek + 7;
        int jumpDays = 1;

        // search for an actual working day that we havent passed yet.
        for (DayOfWeek dayPointer = workingDayOfWeek; dayPointer < searchEndingDay; dayPointer++)
        {
            // jumpDays starts at 1, so the search covers tomorrow up to seven days ahead; today
            // was already tested above. For example, on Friday at 17:00 with EndingTime 16:00 and
            // only Mondays enabled, the search tries Saturday and Sunday, then picks Monday.
            DateTime workingDateTime = DateTime.Now.AddDays(jumpDays++);

            // Later days are tested without the ending time, because the run is moved to that
            // day's StartingTime.
            if (IsNextRunDateValid(workingDateTime, false) == true)
            {
                // this is in the future and is now a candidate for the next run date - we need to check the time though
                if (StartingTime != TimeSpan.MinValue)
                {
                    // The found date is combined with StartingTime, e.g. Monday plus 08:30:00
                    // gives Monday 08:30:00 local. Milliseconds in StartingTime are dropped.
                    NextRunDateTime = new DateTime(workingDateTime.Year, workingDateTime.Month, workingDateTime.Day, StartingTime.Hours, StartingTime.Minutes, StartingTime.Seconds);
                }
                else
                {
                    NextRunDateTime = new DateTime(workingDateTime.Year, workingDateTime.Month, workingDateTime.Day);
                }
                return NextRunDateTime;
            }
        }

        // if we get to here, we ran out of days... but this job is recurring - so no run day is enabled
        // probably a config error, set the value to max date..
        NextRunDateTime = DateTime.MaxValue;
        // A recurring job with no enabled weekday ends up here and never runs.
        return NextRunDateTime;
    }

    /// <summary>
    /// Method - Checks to see if the suggested DateTime will actually fit in the job restrictions set
    /// </summary>
    /// <param name="value"></param>
    /// <param name="considerEndingTime"></param>
    /// <returns></returns>
    private bool IsNextRunDateValid(DateTime value, bool considerEndingTime)
    {
        bool result = false;

        // first we must ensure that the day of the week is valid for this Job.
        switch (value.DayOfWeek)
        {
            case DayOfWeek.Sunday: { result = RunOnSundays; break; }
            case DayOfWeek.Monday: { result = RunOnMondays; break; }
            case DayOfWeek.Tuesday: { result = RunOnTuesdays; break; }
            case DayOfWeek.Wednesday: { result = RunOnWednesdays; break; }
            case DayOfWeek.Thursday: { result = RunOnThursdays; break; }
            case DayOfWeek.Friday: { result = RunOnFridays; break; }
            case DayOfWeek.Saturday: { result = RunOnSaturdays; break; }
        }

        // now if we have got to here, let's check the time..
        if ((considerEndingTime) && (result) && (EndingTime > TimeSpan.Zero))
        {
            // check to see if the time is now too late. Yay!
            result = value.TimeOfDay < EndingTime;
        }

        return result;
    }
}
