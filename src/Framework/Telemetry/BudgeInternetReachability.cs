// BudgeInternetReachability is the game's LandanoInternetReachability under its other name.
global using BudgeInternetReachability = LandanoInternetReachability;
