MODULE MainModule
    PERS tooldata tGripper := [TRUE,[[0,0,150],[1,0,0,0]],[2,[0,0,50],[1,0,0,0],0,0,0]];
    PERS wobjdata wTable := [FALSE,TRUE,"",[[800,-200,400],[1,0,0,0]],[[0,0,0],[1,0,0,0]]];
    CONST robtarget pHome := [[600,0,800],[0,0,1,0],[0,0,0,0],[9E+09,9E+09,9E+09,9E+09,9E+09,9E+09]];
    PERS robtarget pPick := [[100,50,20],[0,0,1,0],[0,0,0,0],[9E+09,9E+09,9E+09,9E+09,9E+09,9E+09]];
    PERS robtarget pPlace := [[300,-50,20],[0,0.707107,0.707107,0],[0,0,-1,0],[9E+09,9E+09,9E+09,9E+09,9E+09,9E+09]];
    PERS robtarget pTrack10 := [[500,0,600],[0,0,1,0],[0,0,0,0],[100,9E+09,9E+09,9E+09,9E+09,9E+09]];
    PERS robtarget pTrack20 := [[700,100,600],[0,0,1,0],[0,0,0,0],[250,45,9E+09,9E+09,9E+09,9E+09]];

    PROC main()
        MoveJ pHome, v1000, z50, tool0;
        PickPlace;
        TrackMove;
        WaitForPart;
    ENDPROC

    PROC PickPlace()
        MoveJ pHome, v1000, z50, tGripper\WObj:=wTable;
        MoveL pPick, v200, fine, tGripper\WObj:=wTable;
        ! an inline target, which HotEdit leaves out
        MoveL *, v200, z10, tGripper\WObj:=wTable;
        MoveL pPlace, v200, fine, tGripper\WObj:=wTable;
    ENDPROC

    PROC TrackMove()
        VAR robtarget pLocal := [[600,0,700],[0,0,1,0],[0,0,0,0],[150,9E+09,9E+09,9E+09,9E+09,9E+09]];

        MoveL pTrack10, v500, z10, tool0;
        MoveL pTrack20, v500, z10, tool0;
        MoveL pLocal, v500, fine, tool0;
    ENDPROC

    PROC WaitForPart()
        WaitTime 1;
    ENDPROC
ENDMODULE
