MODULE Station2
    PERS robtarget pStation10 := [[400,400,300],[0,0,1,0],[0,0,0,0],[9E+09,9E+09,9E+09,9E+09,9E+09,9E+09]];
    PERS robtarget pStation20 := [[450,400,250],[0,0,1,0],[0,0,0,0],[9E+09,9E+09,9E+09,9E+09,9E+09,9E+09]];

    PROC Station_Path()
        MoveJ pStation10, v500, z20, tool0\WObj:=wobj0;
        MoveL pStation20, v200, fine, tool0\WObj:=wobj0;
        MoveL pPick, v200, fine, tool0;
    ENDPROC
ENDMODULE
