' Toggles Explorer's "Hide extensions for known file types": HideFileExt 0 (shown) <-> 1 (hidden).
Option Explicit
Dim shell, valueName
Set shell = CreateObject("WScript.Shell")
valueName = "HKCU\Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced\HideFileExt"
If shell.RegRead(valueName) = 0 Then
    shell.RegWrite valueName, 1, "REG_DWORD"
Else
    shell.RegWrite valueName, 0, "REG_DWORD"
End If
