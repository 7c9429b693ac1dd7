/*
 * Builds the monthly newspaper issue. When the newspaper opens in a month other than the stored
 * issue's, it clears the news, runs the registered callbacks in the static category order until
 * three slots are filled, and fills any empty slot from historical news for that month. The pirate
 * callbacks share one pattern: pick a free slot, add an entry with a random templated title from
 * static data, then remove pirate records or change modifier visibility. All state lives in
 * gameDB, which OnLevelLoaded must assign before any issue is built.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;


public class NewspaperHarborManager : MonoBehaviour
{
    // To properly order the news...
    public List<NewsCallback> NewsCallbacks;

    // ----------------------------------------- //
    // --------------- Private ----------------- //
    private HarborEventManager harborEventManager;
    private GameDB gameDB;
    private GameStaticDB gameStaticDB;

    // ----------------------------------------- //
    // --------------- Public ------------------ //
    private void OnEnable()
    {
        harborEventManager = FindObjectOfType<HarborEventManager>();
        harborEventManager.RegisterTo(OnNewspaperOpen, HarborEventManager.EventID.NEWSPAPER_OPEN);
    }

    private void OnDisable()
    {
        harborEventManager.UnregisterTo(OnNewspaperOpen, HarborEventManager.EventID.NEWSPAPER_OPEN);
    }

    private void OnLevelLoaded()
    {
        gameDB = LevelManager.Instance.gameDB;
        gameStaticDB = LevelManager.Instance.gameStaticDB;
    }

    // Return first available position index for non story news...
    private int GetPositionForNonStoryNews()
    {
        // Scans slots 2, 1, 0 and returns the highest empty one, or -1 when all three are taken.
        // For example, with news at 2 and 0 it returns 1.
        for (int i = 2; i >= 0; i--)
        {
            int positionCount = gameDB.Newspaper.News.Where(n => n.Position == i).Count();
            if (positionCount == 0)
            {
                return i;
            }
        }
        return -1;
    }

    private List<ActivePirate> GetNewPirates()
    {
        // Runs before UpdateNewspaperIssue writes the new Month/Year, so this is the first day of
        // the previous issue's month. Pirates whose status date is strictly after it count as new.
        DateTime lastIssueDate = new DateTime(gameDB.Newspaper.Year, gameDB.Newspaper.Month, 1);
        return gameDB.Pirates.Pirates.Where(p => p.Special == false && p.Status == PiratesDB.PirateStatus.InWild && p.StatusDate.GetDateTime().Ticks > lastIssueDate.Ticks).ToList();
    }

    private List<ActivePirate> GetCapturedPirates()
    {
        // Has no date filter, so every captured pirate still in the list matches until a callback
        // removes it.
        return gameDB.Pirates.Pirates.Where(p => p.Special == false && p.Status == PiratesDB.PirateStatus.Captured).ToList();
    }

    private List<ActivePirate> GetKilledPirates()
    {
        return gameDB.Pirates.Pirates.Where(p =>
        {
            if (p.Special == true || p.Status != PiratesDB.PirateStatus.Defeated) return false;

            // A defeated pirate counts only while Utils.GetMonthsDifference between now and its
            // status date is at most 1.
            return Utils.GetMonthsDifference(
                gameDB.CurrentTime.Month, gameDB.CurrentTime.Year,
                p.StatusDate.Month, p.StatusDate.Year) <= 1;
        }).ToList();
    }

    private bool IsGenericPirateNewsNeeded()
    {
        // The three queries filter on different statuses, so no pirate is counted twice. For
        // example, one new and one captured pirate give 2, which calls for generic news.
        int pirateCount = GetNewPirates().Count + GetCapturedPirates().Count + GetKilledPirates().Count;
        return pirateCount > 1;
    }

    private bool IsGenericPirateNewsInTheCurrentIssue()
    {
        int genericPirateNewsCount = gameDB.Newspaper.News.Where(n => n.Category == NewsDB.NewsCategory.GenericPirate).Count();
        return genericPirateNewsCount > 0;
    }

    // ----------------------------------------- //
    // ------------- News Callbacks ------------ //

    public void OnStoryNews()
    {
    }

    public void OnKilledPirateNews()
    {
        // Once generic pirate news is in the issue, the individual pirate stories are skipped.
        // This only happens if GenericPirate comes earlier in CategoryOrder.
        if (IsGenericPirateNewsInTheCurrentIssue()) return;

        int NewPosition = GetPositionForNonStoryNews();
        if (NewPosition == -1) return;

        List<ActivePirate> newPirates = GetKilledPirates();
        if (newPirates.Count == 0) return;

        NewsOnIssue newNews = new NewsOnIssue();
        newNews.Category = NewsDB.NewsCategory.DefeatedPirate;
        newNews.Position = NewPosition;
        // First throws if static data has no gameplay news of this category.
        string title = Utils.GetRandomArrayElement(gameStaticDB.News.GameplayNews.First(n => n.Category == NewsDB.NewsCategory.DefeatedPirate).Titles);
        newNews.Title = title.Replace("%NAME%", newPirates[0].Name)
                             .Replace("%CAPTAIN%", gameDB.Captain.Name);
        newNews.IDRef = newPirates[0].ID;

        gameDB.Newspaper.News.Add(newNews);

        gameDB.Pirates.Pirates.RemoveAll(p => newPirates.Contains(p));
    }

    public void OnNewPirateNews()
    {
        if (IsGenericPirateNewsInTheCurrentIssue()) return;

        int NewPosition = GetPositionForNonStoryNews();
        if (NewPosition == -1) return;

        List<ActivePirate> newPirates = GetNewPirates();
        if (newPirates.Count == 0) return;

        NewsOnIssue newNews = new NewsOnIssue();
        newNews.Category = NewsDB.NewsCategory.NewPirate;
        newNews.Position = NewPosition;
        string title = Utils.GetRandomArrayElement(gameStaticDB.News.GameplayNews.First(n => n.Category == NewsDB.NewsCategory.NewPirate).Titles);
        newNews.Title = title.Replace("%NAME%", newPirates[0].Name);
        newNews.IDRef = newPirates[0].ID;

        gameDB.Newspaper.News.Add(newNews);

        // Show pirates
        var modifiers = gameDB.Modifiers.Modifiers.Where(m => newPirates.Select(p => p.IDRef).Contains(m.ID)).ToList();
        modifiers.ForEach(p => { p.Visible = true; });
    }

    public void OnCapturedPirateNews()
    {
        if (IsGenericPirateNewsInTheCurrentIssue()) return;

        int NewPosition = GetPositionForNonStoryNews();
        if (NewPosition == -1) return;

        List<ActivePirate> newPirates = GetCapturedPirates();
        if (newPirates.Count == 0) return;

        NewsOnIssue newNews = new NewsOnIssue();
        newNews.Category = NewsDB.NewsCategory.CapturedPirate;
        newNews.Position = NewPosition;
        string title = Utils.GetRandomArrayElement(gameStaticDB.News.GameplayNews.First(n => n.Category == NewsDB.NewsCategory.CapturedPirate).Titles);
        newNews.Title = title.Replace("%NAME%", newPirates[0].Name);
        newNews.IDRef = newPirates[0].ID;

        gameDB.Newspaper.News.Add(newNews);

        // Removal happens before the visibility step, which still works because newPirates keeps
        // its own references to the removed pirates.
        gameDB.Pirates.Pirates.RemoveAll(p => newPirates.Contains(p));

        // Hide pirates
        var modifiers = gameDB.Modifiers.Modifiers.Where(m => newPirates.Select(p => p.IDRef).Contains(m.ID)).ToList();
        modifiers.ForEach(p => { p.Visible = false; });
    }

    public void OnGenericPirateNews()
    {
        // GET NEW PIRATES, CAPTURED PIRATES AND KILLED by you PIRATES
        if (!IsGenericPirateNewsNeeded()) return;

        // GET THE POSITION...
        int NewPosition = GetPositionForNonStoryNews();
        if (NewPosition == -1)
        {
            return;
        }

        NewsOnIssue newNews = new NewsOnIssue();
        newNews.Category = NewsDB.NewsCategory.GenericPirate;
        newNews.Position = NewPosition;
        string title = Utils.GetRandomArrayElement(gameStaticDB.News.GameplayNews.First(n => n.Category == NewsDB.NewsCategory.GenericPirate).Titles);
        newNews.Title = title;
        // -1 because this entry names no single pirate. Unlike the specific callbacks, no pirate
        // records are removed here.
        newNews.IDRef = -1;

        gameDB.Newspaper.News.Add(newNews);

        // Hide captured
        var modifiersCaptured = gameDB.Modifiers.Modifiers.Where(m => GetCapturedPirates().Select(p => p.IDRef).Contains(m.ID)).ToList();
        modifiersCaptured.ForEach(p => { p.Visible = false; });

        // Show new
        var modifiersNew = gameDB.Modifiers.Modifiers.Where(m => GetNewPirates().Select(p => p.IDRef).Contains(m.ID)).ToList();
        modifiersNew.ForEach(p => { p.Visible = true; });
    }
    
    public void OnWhalingStationsNews()
    {
        // Only stations whose spawn month is the current month are taken, and only the first of
        // them is reported.
        var discoveredWhalingStations = gameStaticDB.Cities.Where(c => c.HarborType == HarborTypeDB.HarborTypeID.WhalingStation && Utils.GetMonthsDifference(gameDB.CurrentTime.Month, gameDB.CurrentTime.Year, c.SpawnDate.Month, c.SpawnDate.Year) == 0).ToList();
        if (discoveredWhalingStations.Count == 0) return;

        // First throws if no non-city harbor matches the station's city.
        NonCityHarbor whalingHarbor = gameDB.NonCityHarbors.Harbors.Where(h => h.City == discoveredWhalingStations[0].City).First();
		// The Discovered flag stops the same station from being announced again.
		if (whalingHarbor.Discovered == true) return;
        whalingHarbor.Discovered = true;

        NewsOnIssue newNews = new NewsOnIssue();
        newNews.Category = NewsDB.NewsCategory.WhalingStations;
        // Always takes slot 0, without calling GetPositionForNonStoryNews.
        newNews.Position = 0;
        string title = Utils.GetRandomArrayElement(gameStaticDB.News.GameplayNews.Where(n => n.Category == NewsDB.NewsCategory.WhalingStations).First().Titles);
        newNews.Title = title.Replace("%NAME%", discoveredWhalingStations[0].Name);
        newNews.IDRef = (int)discoveredWhalingStations[0].City;

        gameDB.Newspaper.News.Add(newNews);
    }

    private void FillHistoricalNews(int month, int year)
    {
        // Each of slots 0..2 that is still empty takes the historical entry for this month, year
        // and slot. First throws if that entry is missing from static data.
        for (int i = 0; i < 3; i++)
        {
            var newsAtPosition = gameDB.Newspaper.News.Where(n => n.Position == i).ToList();
            if (newsAtPosition.Count == 0)
            {
                HistoricalNews historicalNews = gameStaticDB.News.HistoryNews.Where(n => n.Month == month && n.Year == year && n.PositionIndex == i).First();
                NewsOnIssue newNews = new NewsOnIssue();
                newNews.Category = historicalNews.Category;
                newNews.Position = i;
                newNews.Title = historicalNews.Title;
                newNews.IDRef = 0;
                gameDB.Newspaper.News.Add(newNews);
            }
        }
    }

    // ----------------------------------------- //
    // ----------------- Public ---------------- //

    // Does a newspaper update - would generate new news based on that...
    public void UpdateNewspaperIssue(int month, int year)
    {
        // The issue is rebuilt from scratch each time, so no news carries over between months.
        gameDB.Newspaper.News.Clear();
        for (int i = 0; i < gameStaticDB.News.CategoryOrder.Length; i++)
        {
            NewsCallback callback = NewsCallbacks.Where(c => c.NewsType == gameStaticDB.News.CategoryOrder[i]).First();
            callback.Callback.Invoke();
            // Stops as soon as three news entries exist. Later categories in the order get no
            // callback.
            if (gameDB.Newspaper.News.Count == 3) break;
        }
        FillHistoricalNews(month, year);
        // Month/Year are written only after the callbacks, because GetNewPirates reads the
        // previous issue's date.
        gameDB.Newspaper.Month = month;
        gameDB.Newspaper.Year = year;
    }

    // Just copies history...
    public void UpdateHistoryIssue(int month, int year)
    {
        // No gameplay callbacks run here, so pirate lists and modifiers stay unchanged.
        gameDB.Newspaper.News.Clear();
        FillHistoricalNews(month, year);
        gameDB.Newspaper.Month = month;
        gameDB.Newspaper.Year = year;
    }

    // ----------------------------------------- //
    // --------------- Callbacks ---------------- //
    private void OnNewspaperOpen()
    {
        // An issue is built only once per month and year, so reopening the newspaper keeps the
        // same news and does not repeat pirate removals.
        if (gameDB.CurrentTime.Month != gameDB.Newspaper.Month || gameDB.CurrentTime.Year != gameDB.Newspaper.Year)
        {
            UpdateNewspaperIssue(gameDB.CurrentTime.Month, gameDB.CurrentTime.Year);
        }
    }
}
