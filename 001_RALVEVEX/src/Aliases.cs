// The string and delete helpers of Module1 are called through several class names, all the same
// class (Module, Native, Utility, Utils, Tools, Helper, BasicTypeString, MTV3DString); each name
// is joined to Module1 here.
global using Module = RALVEVEX.Module1;
global using Native = RALVEVEX.Module1;
global using Utility = RALVEVEX.Module1;
global using Utils = RALVEVEX.Module1;
global using Tools = RALVEVEX.Module1;
global using Helper = RALVEVEX.Module1;
global using BasicTypeString = RALVEVEX.Module1;
global using MTV3DString = RALVEVEX.Module1;
