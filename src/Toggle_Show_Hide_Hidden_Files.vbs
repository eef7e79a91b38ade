' Toggles Explorer's "Show hidden files and folders": Hidden 1 (shown) <-> 2 (hidden).
Option Explicit
Dim shell, valueName
Set shell = CreateObject("WScript.Shell")
valueName = "HKCU\Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced\Hidden"
If shell.RegRead(valueName) = 1 Then
    shell.RegWrite valueName, 2, "REG_DWORD"
Else
    shell.RegWrite valueName, 1, "REG_DWORD"
End If
