// Stand-in for the Steamworks.NET wrapper (Steam store and sign-in service): the id and result types the game
// passes around (AppId_t, DepotId_t, CSteamID, CGameID, EResult, EUserHasLicenseForAppResult).
using System;

namespace Steamworks
{
    /// <summary>A Steam application (game or DLC) id; a serializable field in the inspector.</summary>
    [Serializable]
    public struct AppId_t : IEquatable<AppId_t>
    {
        public static readonly AppId_t Invalid = new AppId_t(0);

        public uint m_AppId;

        public AppId_t(uint value) { m_AppId = value; }

        public static explicit operator AppId_t(uint value) { return new AppId_t(value); }
        public static explicit operator uint(AppId_t id) { return id.m_AppId; }

        public bool Equals(AppId_t other) { return m_AppId == other.m_AppId; }
        public override bool Equals(object obj) { return obj is AppId_t && Equals((AppId_t)obj); }
        public override int GetHashCode() { return m_AppId.GetHashCode(); }
        public static bool operator ==(AppId_t a, AppId_t b) { return a.m_AppId == b.m_AppId; }
        public static bool operator !=(AppId_t a, AppId_t b) { return a.m_AppId != b.m_AppId; }
        public override string ToString() { return m_AppId.ToString(); }
    }

    /// <summary>An installed depot (content package) id.</summary>
    [Serializable]
    public struct DepotId_t : IEquatable<DepotId_t>
    {
        public uint m_DepotId;

        public DepotId_t(uint value) { m_DepotId = value; }

        public static explicit operator DepotId_t(uint value) { return new DepotId_t(value); }
        public static explicit operator uint(DepotId_t id) { return id.m_DepotId; }

        public bool Equals(DepotId_t other) { return m_DepotId == other.m_DepotId; }
        public override bool Equals(object obj) { return obj is DepotId_t && Equals((DepotId_t)obj); }
        public override int GetHashCode() { return m_DepotId.GetHashCode(); }
        public override string ToString() { return m_DepotId.ToString(); }
    }

    /// <summary>A Steam user id.</summary>
    [Serializable]
    public struct CSteamID : IEquatable<CSteamID>
    {
        public ulong m_SteamID;

        public CSteamID(ulong value) { m_SteamID = value; }

        public static explicit operator CSteamID(ulong value) { return new CSteamID(value); }
        public static explicit operator ulong(CSteamID id) { return id.m_SteamID; }

        public bool Equals(CSteamID other) { return m_SteamID == other.m_SteamID; }
        public override bool Equals(object obj) { return obj is CSteamID && Equals((CSteamID)obj); }
        public override int GetHashCode() { return m_SteamID.GetHashCode(); }
        public static bool operator ==(CSteamID a, CSteamID b) { return a.m_SteamID == b.m_SteamID; }
        public static bool operator !=(CSteamID a, CSteamID b) { return a.m_SteamID != b.m_SteamID; }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    /// <summary>A game id as the stats callbacks carry it (m_nGameID); for a plain app it equals the app id.</summary>
    public struct CGameID : IEquatable<CGameID>
    {
        public ulong m_GameID;

        public CGameID(ulong value) { m_GameID = value; }

        public CGameID(AppId_t app) { m_GameID = app.m_AppId; }

        public AppId_t AppID() { return new AppId_t((uint)(m_GameID & 0xFFFFFF)); }

        public static explicit operator CGameID(ulong value) { return new CGameID(value); }
        public static explicit operator ulong(CGameID id) { return id.m_GameID; }

        public bool Equals(CGameID other) { return m_GameID == other.m_GameID; }
        public override bool Equals(object obj) { return obj is CGameID && Equals((CGameID)obj); }
        public override int GetHashCode() { return m_GameID.GetHashCode(); }
        public static bool operator ==(CGameID a, CGameID b) { return a.m_GameID == b.m_GameID; }
        public static bool operator !=(CGameID a, CGameID b) { return a.m_GameID != b.m_GameID; }
        public override string ToString() { return m_GameID.ToString(); }
    }

    /// <summary>Outcome codes of Steam calls (the ones the game and this stand-in use).</summary>
    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultFail = 2,
        k_EResultNoConnection = 3,
        k_EResultInvalidParam = 8,
        k_EResultAccessDenied = 15,
        k_EResultTimeout = 16,
    }

    /// <summary>Answer of SteamUser.UserHasLicenseForApp.</summary>
    public enum EUserHasLicenseForAppResult
    {
        k_EUserHasLicenseResultHasLicense = 0,
        k_EUserHasLicenseResultDoesNotHaveLicense = 1,
        k_EUserHasLicenseResultNoAuth = 2,
    }
}
