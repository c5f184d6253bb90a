/*
 * Keeps a rolling log of money, staff, vehicle, task and flight events, capped at the 100 newest
 * entries. Each public logging method goes through CreateTransaction, which stamps the entry with
 * the game clock and current balance. It then fills in the fields for that event and appends
 * through AddFinancialTransaction, which drops the oldest entry when the cap is reached. Expenses
 * are stored as negative money and income as positive, and the action is stored as the enum name
 * string. SetGame must be called before any logging method, because CreateTransaction reads the
 * game's Time and Money.
 */
using System;
using System.Collections.Generic;

public class Ledger
{
    public struct FinancialHistory
    {
        public List<FinancialTransaction> transactions;
    }

    /// <summary>
    /// Fields left unset keep their defaults: null strings, zero money and zero xp.
    /// </summary>
    public struct FinancialTransaction
    {
        public DateTime time;
        public double money;
        /// <summary>
        /// Snapshot of TGame.Money when the entry is created, not a sum of the money column.
        /// </summary>
        public double totalMoney;
        public int xp;
        public string personnelName;
        public string vehicleName;
        public string flightName;
        public string taskType;
        public string action;


    };

    /// <summary>
    /// Only the member names are stored in transactions, through ToString, so renaming a member
    /// changes what new entries record.
    /// </summary>
    public enum FinancialTransactionAction
    {
        Hire,
        Fire,
        Started,
        PaidSalary,
        Buy,
        Rent,
        Sell,
        Return,
        PaidRent,
        TaskComplete,
        TaskBought,
        FlightComplete
    };

    FinancialHistory financialHistory;
    TGame game;
    /// <summary>
    /// With 100 entries, adding a 101st removes index 0 first, so the list stays in time order,
    /// oldest first.
    /// </summary>
    int MAX_HISTORY_ITEMS = 100;

    public Ledger()
    {
        financialHistory = new FinancialHistory();
        financialHistory.transactions = new List<FinancialTransaction>();
    }

    public void SetGame(TGame game)
    {
        this.game = game;
    }

    public void HirePersonnel(TPersonnel personnel)
    {
        FinancialTransaction transaction = CreateTransaction();
        transaction.personnelName = personnel.m_sName;

        transaction.action = FinancialTransactionAction.Hire.ToString();
        AddFinancialTransaction(transaction);
    }

    public void FirePersonnel(TPersonnel personnel)
    {
        FinancialTransaction transaction = CreateTransaction();
        transaction.personnelName = personnel.m_sName;

        transaction.action = FinancialTransactionAction.Fire.ToString();
        AddFinancialTransaction(transaction);
    }

    public void StartPersonnel(TPersonnel personnel)
    {
        FinancialTransaction transaction = CreateTransaction();
        transaction.personnelName = personnel.m_sName;

        transaction.action = FinancialTransactionAction.Started.ToString();
        AddFinancialTransaction(transaction);
    }

    public void PayPersonnel(TPersonnel personnel, double amount)
    {
        FinancialTransaction transaction = CreateTransaction();
        // Salary is an expense, so a payment of 500 is logged as -500.
        transaction.money = -amount;
        transaction.personnelName = personnel.m_sName;

        transaction.action = FinancialTransactionAction.PaidSalary.ToString();
        AddFinancialTransaction(transaction);
    }

    public void BuyVehicle(TVehicle vehicle, double amount)
    {
        FinancialTransaction transaction = CreateTransaction();
        transaction.money = -amount;
        transaction.taskType = vehicle.TaskType.ToString();
        transaction.vehicleName = vehicle.m_sLicensePlate;

        transaction.action = FinancialTransactionAction.Buy.ToString();
        AddFinancialTransaction(transaction);
    }

    public void RentVehicle(TVehicle vehicle, double amount)
    {
        FinancialTransaction transaction = CreateTransaction();
        transaction.money = -amount;
        transaction.taskType = vehicle.TaskType.ToString();
        transaction.vehicleName = vehicle.m_sLicensePlate;

        transaction.action = FinancialTransactionAction.Rent.ToString();
        AddFinancialTransaction(transaction);
    }

    public void SellVehicle(TVehicle vehicle, double amount)
    {
        FinancialTransaction transaction = CreateTransaction();
        transaction.money = amount;
        transaction.taskType = vehicle.TaskType.ToString();
        transaction.vehicleName = vehicle.m_sLicensePlate;

        transaction.action = FinancialTransactionAction.Sell.ToString();
        AddFinancialTransaction(transaction);
    }

    /// <summary>
    /// Only the vehicle and action are recorded; money stays 0.
    /// </summary>
    public void ReturnVehicle(TVehicle vehicle)
    {
        FinancialTransaction transaction = CreateTransaction();
        transaction.taskType = vehicle.TaskType.ToString();
        transaction.vehicleName = vehicle.m_sLicensePlate;

        transaction.action = FinancialTransactionAction.Return.ToString();
        AddFinancialTransaction(transaction);
    }

    public void PayVehicleRent(TVehicle vehicle, double amount)
    {
        FinancialTransaction transaction = CreateTransaction();
        transaction.money = -amount;
        transaction.taskType = vehicle.TaskType.ToString();
        transaction.vehicleName = vehicle.m_sLicensePlate;

        transaction.action = FinancialTransactionAction.PaidRent.ToString();
        AddFinancialTransaction(transaction);
    }

    /// <summary>
    /// The task type comes from the vehicle if one is given, otherwise from the main area; if both
    /// are null it stays null. A bought task logs -amount and no xp. Otherwise the entry logs the
    /// xp, plus the vehicle plate and driver name when present, but not the amount.
    /// </summary>
    public void CompleteTask(TFlight flight, TVehicle vehicle, ActionArea mainArea, bool bought, double amount, int xp)
    {
        FinancialTransaction transaction = CreateTransaction();

        transaction.flightName = flight.m_sName;

        if(vehicle != null)
        {
            transaction.taskType = vehicle.TaskType.ToString();
        }
        else if(mainArea != null)
        {
            transaction.taskType = mainArea.Task.ToString();
        }

        if (bought)
        {
            transaction.money = -amount;
            transaction.action = FinancialTransactionAction.TaskBought.ToString();
        }
        else
        {
            transaction.xp = xp;

            if (vehicle != null)
            {
                transaction.vehicleName = vehicle.m_sLicensePlate;

                if (vehicle.m_xPersonnelDriver != null)
                {
                    transaction.personnelName = vehicle.m_xPersonnelDriver.m_sName;
                }
            }

            transaction.action = FinancialTransactionAction.TaskComplete.ToString();
        }

        AddFinancialTransaction(transaction);
    }

    public void CompleteFlight(TFlight flight, double amount, int xp)
    {
        FinancialTransaction transaction = CreateTransaction();

        transaction.flightName = flight.m_sName;
        transaction.money = amount;
        transaction.xp = xp;

        transaction.action = FinancialTransactionAction.FlightComplete.ToString();
        AddFinancialTransaction(transaction);
    }

    /// <summary>
    /// game.Time and game.Money are read at call time, so the totalMoney field depends on whether
    /// the caller logs before or after changing the balance.
    /// </summary>
    private FinancialTransaction CreateTransaction()
    {
        FinancialTransaction transaction = new FinancialTransaction();
        transaction.time = game.Time;
        transaction.totalMoney = game.Money;

        return transaction;
    }

    private void AddFinancialTransaction(FinancialTransaction transaction)
    {
        if (financialHistory.transactions.Count >= MAX_HISTORY_ITEMS)
        {
            financialHistory.transactions.RemoveAt(0);
        }

        financialHistory.transactions.Add(transaction);
    }

    /// <summary>
    /// Replaces the whole history; a null transaction list is swapped for an empty one so later
    /// adds do not fail.
    /// </summary>
    public void LoadData(FinancialHistory financialHistory)
    {
        this.financialHistory = financialHistory;

        if(this.financialHistory.transactions == null)
        {
            this.financialHistory.transactions = new List<FinancialTransaction>();
        }
    }

    /// <summary>
    /// FinancialHistory is a struct, so the caller gets a copy, but that copy shares the same
    /// transaction list instance.
    /// </summary>
    public FinancialHistory GetSaveData()
    {
        return financialHistory;
    }
}
