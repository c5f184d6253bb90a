using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

/// <summary>
/// Flights and tasks (J-22..J-32, J-57..J-61) on the small airport of World.Airport, run through the
/// game's own code: the flight setup, the gate form, the flight and task updates of each frame.
/// </summary>
public class FlightJobsTests
{
	readonly ITestOutputHelper m_xOut;
	public FlightJobsTests(ITestOutputHelper xOut) { m_xOut = xOut; }

	static TGame Game => MainGame.me.Game;
	static FlightManager Flights => FlightManager.me;
	static FormManager Forms => FormManager.me;

	static ConsoleHost Start(Action xMore = null) => World.NewGame(() => { World.Airport(); xMore?.Invoke(); });

	/// <summary>The flight setup's Accept, then Yes in the confirm dialog.</summary>
	static void AcceptSetup(ConsoleHost xHost)
	{
		xHost.Frames(2);
		Forms.formFlightsSetup.transform.FindDeepChild<Button>("btnAccept").onClick.Invoke();
		xHost.Frames(2);
		Assert.True(xHost.Click("btnOK"));
		xHost.Frames(2);
	}

	/// <summary>Runs frames at the highest game speed (a first task pauses the game) until the condition holds.</summary>
	static void RunUntil(ConsoleHost xHost, Func<bool> fCondition, int iMaxFrames = 3000)
	{
		for (int i = 0; i < iMaxFrames && !fCondition(); i++)
		{
			if (Game.m_eGameSpeed != EGameSpeed.TimeX20) Game.SetGameSpeed(EGameSpeed.TimeX20);
			xHost.Frames(1);
		}
		Assert.True(fCondition(), "not reached: time " + Game.Time);
	}

	/// <summary>The clock is put just before the flight is due to land, then it lands and docks at the gate.</summary>
	static void Dock(ConsoleHost xHost, TFlight xFlight)
	{
		Game.Time = xFlight.m_xTime.AddMinutes(-16);
		RunUntil(xHost, () => xFlight.m_eFlightStatus >= EFlightStatus.Arrived);
	}

	static TFlight UserArrival => Flights.m_axUserFlight.First(x => x.m_eDirection == EFlightDirection.Arrival);

	[Fact]
	public void ProbeAI()
	{
		ConsoleHost xHost = Start();
		AcceptSetup(xHost);
		TFlight xFlight = Flights.m_axFlight.First(x => !x.m_bUserHandled && x.m_eDirection == EFlightDirection.Arrival);
		Dock(xHost, xFlight);
		TFlight xDep = xFlight.m_xOtherFlight;
		for (int i = 0; i < 600 && Flights.m_axFlight.Contains(xDep); i++)
		{
			Game.SetGameSpeed(EGameSpeed.TimeX20);
			xHost.Frames(1);
			if (i % 10 == 0) m_xOut.WriteLine(Game.Time.ToString("HH:mm:ss") + " " + xFlight + " | " + string.Join(" | ", xFlight.m_axTask.Concat(xDep.m_axTask).Select(t => t + (t.m_xVehicle != null ? " " + t.m_xVehicle.transform.position + " " + t.m_xVehicle.m_xGameVehicle.m_eStatus : ""))) + " || " + xDep);
		}
		m_xOut.WriteLine(Boot.Output.ToString());
	}

	[Fact]
	public void Probe()
	{
		ConsoleHost xHost = Start();
		AcceptSetup(xHost);
		TFlight xFlight = UserArrival;
		Dock(xHost, xFlight);
		MainGame.me.ActivateGateCamera(xFlight);
		xHost.Frames(3);
		foreach (TFlightTask xTask in xFlight.m_axTask) { m_xOut.WriteLine("task " + xTask + " ui " + (xTask.m_xUIObject != null)); }
		foreach (TFlight xF in new[] { xFlight, xFlight.m_xOtherFlight })
		{
			RunUntil(xHost, () => xF.m_axTask.All(x => x.m_bActive || x.m_bCompleted));
			foreach (TFlightTask xTask in xF.m_axTask)
			{
				MainGame.me.ActivateGateCamera(xF);
				xHost.Frames(2);
				m_xOut.WriteLine("buy " + xTask + " ui " + (xTask.m_xUIObject != null) + " money " + Game.Money + " cost " + xTask.m_iCost);
				xTask.m_xUIObject.transform.FindDeepChild<Button>("btnBuy").onClick.Invoke();
				xHost.Frames(2);
				Assert.True(xHost.Click("btnOK"));
				xHost.Frames(2);
				m_xOut.WriteLine("-> " + xTask + " money " + Game.Money + " xp " + Game.XP);
			}
		}
		TFlight xDep = xFlight.m_xOtherFlight;
		for (int i = 0; i < 300 && Flights.m_axFlight.Contains(xDep); i++)
		{
			Game.SetGameSpeed(EGameSpeed.TimeX20);
			xHost.Frames(1);
			if (i % 3 == 0) m_xOut.WriteLine(Game.Time.ToString("HH:mm:ss") + " " + xDep + " " + xDep.m_xPlane.transform.position + " anim " + xDep.m_xPlane.PlaneAnimation + " " + xFlight);
		}
		m_xOut.WriteLine(Boot.Output.ToString());
	}
}
