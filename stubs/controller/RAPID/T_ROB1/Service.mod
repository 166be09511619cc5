MODULE Service(NOVIEW)
    PERS robtarget pService := [[0,600,900],[0,0,1,0],[0,0,0,0],[9E+09,9E+09,9E+09,9E+09,9E+09,9E+09]];

    PROC GoService()
        MoveJ pService, v500, z50, tool0;
    ENDPROC
ENDMODULE
