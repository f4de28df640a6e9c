/*
 * Times code sections with a Stopwatch and records each interval, divided by 10000 and by
 * Performance.Runs, into a result named from Performance.Prefix. The result reaches
 * Performance.Results only on Dispose, so it belongs in a using block: call Start, then StartNext
 * between sections, then Stop.
 */
using System;
using UnityEngine;

public class Measure : IDisposable
{
	System.Diagnostics.Stopwatch	m_Stopwatch;
	PerformanceResult				m_PerformanceResult;

	public Measure(string WhatToMeasure)
	{
		this.m_PerformanceResult = new PerformanceResult
		{
			Name = "Performance." + Performance.Prefix + ".Measure." + WhatToMeasure,
		};

		this.m_Stopwatch = new System.Diagnostics.Stopwatch();
	}

	public void Start()
	{
		this.m_Stopwatch.Start();
	}

	public void StartNext()
	{
		this.m_Stopwatch.Stop();
		// Records this interval, then restarts from zero so that each value covers one section
		// only.
		this.m_PerformanceResult.Values.Add(this.m_Stopwatch.ElapsedTicks / 10000.0 / Performance.Runs);
		this.m_Stopwatch.Reset();
		this.m_Stopwatch.Start();
	}

	public void Stop()
	{
		this.m_Stopwatch.Stop();
		this.m_PerformanceResult.Values.Add(this.m_Stopwatch.ElapsedTicks / 10000.0 / Performance.Runs);
	}

	public void AddLast()
	{
		// Repeats the latest value and needs at least one recorded value.
		this.m_PerformanceResult.Values.Add(this.m_PerformanceResult.Values[this.m_PerformanceResult.Values.Count - 1]);
	}

	public void Dispose()
	{
		Performance.Results.Add(this.m_PerformanceResult);
	}
}
